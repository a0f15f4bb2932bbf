/*
 * Formula leaf holding a constant boolean, with the Boolean type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaBooleanNode(bool value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.Boolean;

    [Key(1)]
    public bool Value { get; } = value;
}
