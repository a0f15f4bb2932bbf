namespace Tachyon.Services.Dynamo;

using Tachyon.Data;

/// <summary>
/// Scratch view of pending changes while a transaction is checked, so creations, removals and new
/// values are seen before anything is applied to the store.
/// </summary>
internal sealed class DynamoTransactionOverlay(IReadOnlyList<IDynamoChangeSet> changeSets, DateTimeOffset now)
{
    /// <summary>
    /// Cached expansions keyed by change set index, so a set is expanded only once per check.
    /// </summary>
    readonly Dictionary<int, IReadOnlyList<IDynamoChangeSet>> changeSetExpansions = [];
    readonly Dictionary<Guid, IDynamoAssignment> createdAssignments = [];
    readonly Dictionary<Guid, IDynamoListValue> createdListValues = [];
    readonly Dictionary<Guid, IDynamoPerson> createdPeople = [];
    readonly Dictionary<Guid, IDynamoTimeSlice> createdTimeSlices = [];
    readonly Dictionary<Guid, IDynamoTrait> createdTraits = [];
    readonly Dictionary<Guid, IDynamoWorkItem> createdWorkItems = [];
    readonly Dictionary<Guid, PersonAway> personAways = [];
    /// <summary>
    /// A null value records that the person's timing slice is cleared, which differs from an absent
    /// key.
    /// </summary>
    readonly Dictionary<Guid, IDynamoTimeSlice?> personTimedSlices = [];
    readonly HashSet<IDynamoEntity> removedEntities = [];
    /// <summary>
    /// A null value records an assignment removed, as opposed to untouched.
    /// </summary>
    readonly Dictionary<Guid, IDynamoAssignment?> timeSliceAssignments = [];
    readonly Dictionary<Guid, DateTimeOffsetRange> timeSliceRanges = [];
    readonly Dictionary<(IDynamoEntity Parent, IDynamoTrait Trait), object?> traitValues = [];

    /// <summary>
    /// Index of the change set being checked, reported when the transaction is rejected.
    /// </summary>
    public int ChangeSetIndex { get; set; } = 0;

    public IEnumerable<IDynamoAssignment> CreatedAssignments => createdAssignments.Values;

    public IEnumerable<IDynamoListValue> CreatedListValues => createdListValues.Values;

    public IEnumerable<IDynamoTimeSlice> CreatedTimeSlices => createdTimeSlices.Values;

    public IEnumerable<IDynamoTrait> CreatedTraits => createdTraits.Values;

    /// <summary>
    /// One timestamp is captured for the whole transaction so every change set sees the same time.
    /// </summary>
    public DateTimeOffset Now { get; } = now;

    public IEnumerable<Guid> ReassignedTimeSliceIds => timeSliceAssignments.Keys;

    public IEnumerable<(IDynamoEntity Parent, IDynamoTrait Trait)> TraitValueKeys => traitValues.Keys;
}
