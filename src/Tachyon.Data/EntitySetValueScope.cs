/*
 * Marks an entity scope as a value scope of the entity-set kind, with the type tag at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class EntitySetValueScope(IEntityScope entityScope) : IValueScope
{
    [Key(1)]
    public IEntityScope EntityScope { get; } = entityScope;

    [Key(0)]
    public ValueScopeType Type { get; } = ValueScopeType.EntitySet;
}
