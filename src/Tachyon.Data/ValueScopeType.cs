/*
 * Names the value scope kinds; values match IValueScope's union keys.
 */
namespace Tachyon.Data;

public enum ValueScopeType
{
    Entity,
    EntitySet
}
