/*
 * Names the kinds of referrer to a preset, across views, timing, statuses, patterns, actions and
 * work item traits.
 */
namespace Tachyon.Data;

public enum PresetReferrerKind
{
    ViewPredicate,
    ViewVisibility,
    ViewColumn,
    ViewOrdering,
    TimingFormula,
    StatusFormula,
    StatusVisibility,
    FormulaPattern,
    WorkItemTraitValue,
    ActionTarget,
    ActionPredicate,
    ActionValue,
    ActionPattern,
}
