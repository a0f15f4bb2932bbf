/*
 * Five roles: Exact, Minimum, Maximum, Range and Contains.
 */
namespace Tachyon.Services.Views;

public enum ViewColumnParameterRole
{
    Exact,
    Minimum,
    Maximum,
    Range,
    Contains
}
