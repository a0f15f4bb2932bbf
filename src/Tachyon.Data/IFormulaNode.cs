/*
 * Marks formula nodes, one implementation per FormulaNodeType, serialized as a MessagePack union
 * and via a JSON converter. Each union key equals that node's numeric FormulaNodeType value, so
 * the two must be kept in step.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(FormulaNodeJsonConverter))]
[Union(0, typeof(FormulaFunctionCallNode))]
[Union(1, typeof(FormulaBooleanNode))]
[Union(2, typeof(FormulaDateTimeNode))]
[Union(3, typeof(FormulaDateTimeRangeNode))]
[Union(4, typeof(FormulaDecimalNode))]
[Union(5, typeof(FormulaDoubleNode))]
[Union(6, typeof(FormulaEntityScopeNode))]
[Union(7, typeof(FormulaGuidNode))]
[Union(8, typeof(FormulaIntrinsicValueNode))]
[Union(9, typeof(FormulaLongNode))]
[Union(10, typeof(FormulaStringNode))]
[Union(11, typeof(FormulaSubjectNode))]
[Union(12, typeof(FormulaTimeSpanNode))]
[Union(13, typeof(FormulaFormulaNode))]
public interface IFormulaNode
{
    FormulaNodeType Type { get; }
}
