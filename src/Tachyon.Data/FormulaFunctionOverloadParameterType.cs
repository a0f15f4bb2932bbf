/*
 * Numbers the kinds a formula function overload parameter can take, in groups: arity kinds, entity
 * kinds, trait kinds, intrinsic values, quoted formulas and parameters.
 */
namespace Tachyon.Data;

public enum FormulaFunctionOverloadParameterType
{
    /// <summary>
    /// Explicit values keep each member's number fixed if members are reordered or inserted.
    /// </summary>
    Normal = 0,
    Repeating = 1,
    Trailing = 2,

    AssignmentEntity = 3,
    ListValueEntity = 4,
    PersonEntity = 5,
    TimeSliceEntity = 6,
    Trait = 7,
    TraitEntity = 8,
    WorkItemEntity = 9,

    AssignmentTrait = 10,
    ListValueTrait = 11,
    PersonTrait = 12,
    TimeSliceTrait = 13,
    TraitTrait = 14,
    WorkItemTrait = 15,

    IntrinsicValue = 16,
    AssignmentIntrinsicValue = 17,
    PersonIntrinsicValue = 18,
    TimeSliceIntrinsicValue = 19,
    TraitIntrinsicValue = 20,
    WorkItemIntrinsicValue = 21,

    QuotedFormula = 22,
    QuotedAssignmentFormula = 23,
    QuotedListValueFormula = 24,
    QuotedPersonFormula = 25,
    QuotedTimeSliceFormula = 26,
    QuotedTraitFormula = 27,
    QuotedWorkItemFormula = 28,

    Parameter = 29,
    AnyParameter = 30
}
