/*
 * Marks view domains as a MessagePack union keyed in ViewDomainType order; unlike its neighbours
 * it has no JSON converter.
 */
using MessagePack;

namespace Tachyon.Data;

[Union(0, typeof(EntityScopeViewDomain))]
[Union(1, typeof(TraitSubjectViewDomain))]
[Union(2, typeof(ActiveAssignmentsViewDomain))]
public interface IViewDomain
{
    ViewDomainType Type { get; }
}
