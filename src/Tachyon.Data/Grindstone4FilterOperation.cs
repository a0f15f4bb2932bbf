/*
 * Flags for a filter operation; each value is a distinct power of two, so any of them combine with
 * bitwise OR, and None is zero.
 */
namespace Tachyon.Data;

[Flags]
public enum Grindstone4FilterOperation
{
    None = 0,
    Negate = 1,
    CaseInsensitive = 2,
    CheckNullable = 4,
    EqualTo = 8,
    LessThan = 16,
    GreaterThan = 32,
    LessThanOrEqualTo = 64,
    GreaterThanOrEqualTo = 128,
    StartsWith = 256,
    EndsWith = 512,
    Contains = 1024,
    IsContainedIn = 2048,
    IsElementIn = 4096,
    ApplyEnumeratedAttributeValueFilters = 8192,
    ApplyTextAttributeValueFilters = 16384,
}
