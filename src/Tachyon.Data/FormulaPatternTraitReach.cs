/*
 * Names the four trait reaches a formula pattern can specify.
 */
namespace Tachyon.Data;

public enum FormulaPatternTraitReach
{
    Any = 0,
    ThisOrAbove = 1,
    ThisOrBelow = 2,
    Below = 3,
}
