/*
 * Names the kinds of change set, with None as the zero value. The members take consecutive numbers
 * in declaration order, so inserting or reordering one renumbers every member after it wherever
 * the number is kept.
 */
namespace Tachyon.Data;

public enum DynamoChangeSetType
{
    None,
    CreateTraits,
    DeleteTraits,
    CreateListValues,
    DeleteListValues,
    CreatePeople,
    DeletePeople,
    CreateWorkItems,
    DeleteWorkItems,
    CreateAssignments,
    DeleteAssignments,
    CreateTimeSlices,
    DeleteTimeSlices,
    UpdateTraitTraitValues,
    UpdateListValueTraitValues,
    UpdatePersonTimingTimeSlice,
    UpdatePersonTraitValues,
    UpdateWorkItemTraitValues,
    UpdateAssignmentTraitValues,
    UpdateTimeSliceTraitValues,
    UpdateTimeSlicesAssignment,
    UpdateTimeSliceRange,
    StartTiming,
    StopTiming,
    ChangeTiming,
    UpdatePersonAway,
    DeleteEntities,
}
