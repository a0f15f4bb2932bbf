/*
 * Formula leaf holding a constant string, with the String type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaStringNode(string value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.String;

    [Key(1)]
    public string Value { get; } = value;
}
