/*
 * Names the view domain kinds; values match IViewDomain's union keys.
 */
namespace Tachyon.Data;

public enum ViewDomainType
{
    EntityScope,
    TraitSubject,
    ActiveAssignments,
}
