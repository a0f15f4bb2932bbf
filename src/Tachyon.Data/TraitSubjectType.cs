/*
 * Names the trait subject kinds; values match ITraitSubject's union keys.
 */
namespace Tachyon.Data;

public enum TraitSubjectType
{
    BuiltIn,
    Trait
}
