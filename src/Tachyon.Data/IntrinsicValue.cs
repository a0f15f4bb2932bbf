/*
 * Names intrinsic values of persons, work items, assignments, time slices, traits and list values,
 * grouped by entity; each member's IntrinsicValueType attribute gives its CLR type. Members are
 * numbered implicitly, so inserting one shifts every later number.
 */
namespace Tachyon.Data;

public enum IntrinsicValue
{
    [IntrinsicValueType(typeof(Guid))]
    PersonId,

    /// <summary>
    /// Where the CLR type is object, the second argument names the BuiltInType of the value
    /// instead.
    /// </summary>
    [IntrinsicValueType(typeof(object), BuiltInType.TimeSlice)]
    PersonTimedSlice,

    [IntrinsicValueType(typeof(Guid))]
    WorkItemId,

    [IntrinsicValueType(typeof(Guid))]
    AssignmentId,

    [IntrinsicValueType(typeof(object), BuiltInType.Person)]
    AssignmentPerson,

    [IntrinsicValueType(typeof(object), BuiltInType.WorkItem)]
    AssignmentWorkItem,

    [IntrinsicValueType(typeof(Guid))]
    TimeSliceId,

    [IntrinsicValueType(typeof(object), BuiltInType.Assignment)]
    TimeSliceAssignment,

    [IntrinsicValueType(typeof(DateTimeOffsetRange))]
    TimeSliceRange,

    [IntrinsicValueType(typeof(DateTimeOffset))]
    TimeSliceRangeEnd,

    [IntrinsicValueType(typeof(TimeSpan))]
    TimeSliceRangeLength,

    [IntrinsicValueType(typeof(DateTimeOffset))]
    TimeSliceRangeStart,

    [IntrinsicValueType(typeof(Guid))]
    TraitId,

    [IntrinsicValueType(typeof(ITraitSubject))]
    TraitSubject,

    [IntrinsicValueType(typeof(DataType))]
    TraitDataType,

    [IntrinsicValueType(typeof(Guid))]
    ListValueId,

    [IntrinsicValueType(typeof(object), BuiltInType.Trait)]
    ListValueTrait
}
