/*
 * Formula leaf holding a Guid with an optional built-in type; pattern hole placeholders build one
 * with a null type.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaGuidNode(BuiltInType? builtInType, Guid guid) : IFormulaNode
{
    [Key(1)]
    public BuiltInType? BuiltInType { get; } = builtInType;

    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.Guid;

    [Key(2)]
    public Guid Guid { get; } = guid;
}
