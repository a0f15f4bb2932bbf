/*
 * Names the four kinds of hole in a formula pattern.
 */
namespace Tachyon.Data;

public enum FormulaPatternHoleKind
{
    Choice = 0,
    Trait = 1,
    Value = 2,
    Parameter = 3
}
