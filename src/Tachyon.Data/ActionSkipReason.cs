/*
 * Names the six cases an action skip reason takes; RowNotFound is zero.
 */
namespace Tachyon.Data;

public enum ActionSkipReason
{
    RowNotFound,
    NoTarget,
    PredicateNotMet,
    NoValue,
    ValueFault,
    Unchanged,
}
