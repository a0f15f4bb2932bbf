/*
 * Wraps an entity scope as a view domain; MessagePack orders fields by key number, so the
 * EntityScope type tag comes first.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class EntityScopeViewDomain(IEntityScope entityScope) : IViewDomain
{
    [Key(1)]
    public IEntityScope EntityScope { get; } = entityScope;

    [Key(0)]
    public ViewDomainType Type { get; } = ViewDomainType.EntityScope;
}
