/*
 * Formula leaf holding an entity scope, with the EntityScope type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class FormulaEntityScopeNode(IEntityScope value) : IFormulaNode
{
    [Key(0)]
    public FormulaNodeType Type { get; } = FormulaNodeType.EntityScope;

    [Key(1)]
    public IEntityScope Value { get; } = value;
}
