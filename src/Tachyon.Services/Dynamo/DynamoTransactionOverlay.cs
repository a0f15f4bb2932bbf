/*
 * Records what a transaction would do, on top of the core's current state and without changing it.
 * Each Get looks in the transaction's own dictionaries first and then falls back to the core, and
 * any entity marked removed comes back as null. The Set methods store overrides keyed by id, or by
 * entity and trait, and the Created and key properties expose what was touched. ChangeSetIndex and
 * the expansion cache let a caller step through the change sets and reuse an expansion worked out
 * earlier in the same check.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;

internal sealed class DynamoTransactionOverlay(IReadOnlyList<IDynamoChangeSet> changeSets, DateTimeOffset now)
{
    /// <summary>
    /// Keyed by change set index, holding the change sets each index was expanded into.
    /// </summary>
    readonly Dictionary<int, IReadOnlyList<IDynamoChangeSet>> changeSetExpansions = [];
    readonly Dictionary<Guid, IDynamoAssignment> createdAssignments = [];
    readonly Dictionary<Guid, IDynamoListValue> createdListValues = [];
    readonly Dictionary<Guid, IDynamoPerson> createdPeople = [];
    readonly Dictionary<Guid, IDynamoTimeSlice> createdTimeSlices = [];
    readonly Dictionary<Guid, IDynamoTrait> createdTraits = [];
    readonly Dictionary<Guid, IDynamoWorkItem> createdWorkItems = [];
    /// <summary>
    /// A key here overrides the person's own Away, even when the stored value is null, because
    /// SetPersonAway stores null as well.
    /// </summary>
    readonly Dictionary<Guid, PersonAway> personAways = [];
    /// <summary>
    /// As with personAways, a stored null means the transaction cleared the timed slice, not that
    /// nothing was set.
    /// </summary>
    readonly Dictionary<Guid, IDynamoTimeSlice?> personTimedSlices = [];
    /// <summary>
    /// Membership follows entity equality, which goes by id, so a removal hides both the created
    /// instance and the core's instance with that id.
    /// </summary>
    readonly HashSet<IDynamoEntity> removedEntities = [];
    /// <summary>
    /// Holds only non-null values through SetTimeSliceAssignment. GetTimeSliceAssignment treats a
    /// null as no override anyway.
    /// </summary>
    readonly Dictionary<Guid, IDynamoAssignment?> timeSliceAssignments = [];
    readonly Dictionary<Guid, DateTimeOffsetRange> timeSliceRanges = [];
    /// <summary>
    /// A stored null means the transaction cleared the value. It overrides the core's value instead
    /// of falling back to it.
    /// </summary>
    readonly Dictionary<(IDynamoEntity Parent, IDynamoTrait Trait), object?> traitValues = [];

    /// <summary>
    /// The position of the change set being worked on. It is set by the caller and not changed by
    /// this class.
    /// </summary>
    public int ChangeSetIndex { get; set; } = 0;

    public IEnumerable<IDynamoAssignment> CreatedAssignments => createdAssignments.Values;

    public IEnumerable<IDynamoListValue> CreatedListValues => createdListValues.Values;

    public IEnumerable<IDynamoTimeSlice> CreatedTimeSlices => createdTimeSlices.Values;

    public IEnumerable<IDynamoTrait> CreatedTraits => createdTraits.Values;

    public DateTimeOffset Now { get; } = now;

    public IEnumerable<Guid> ReassignedTimeSliceIds => timeSliceAssignments.Keys;

    public IEnumerable<(IDynamoEntity Parent, IDynamoTrait Trait)> TraitValueKeys => traitValues.Keys;

    public IReadOnlyList<IDynamoChangeSet> ChangeSets => changeSets;

    /// <summary>
    /// Records an entity the transaction creates.
    /// </summary>
    public void Add(IDynamoEntity entity)
    {
        // The first matching case wins, so an entity that implements several of these interfaces
        // is filed only once. An entity of any other kind is not recorded. Adding the same id
        // again replaces the earlier entry.
        switch (entity)
        {
            case IDynamoAssignment assignment:
                createdAssignments[assignment.Id] = assignment;
                break;
            case IDynamoListValue listValue:
                createdListValues[listValue.Id] = listValue;
                break;
            case IDynamoPerson person:
                createdPeople[person.Id] = person;
                break;
            case IDynamoTimeSlice timeSlice:
                createdTimeSlices[timeSlice.Id] = timeSlice;
                break;
            case IDynamoTrait trait:
                createdTraits[trait.Id] = trait;
                break;
            case IDynamoWorkItem workItem:
                createdWorkItems[workItem.Id] = workItem;
                break;
        }
    }

    /// <summary>
    /// Whether the id belongs to an entity of any kind, as the transaction has it so far.
    /// </summary>
    public bool Exists(Guid id, DynamoCore core) =>
        GetAssignment(id, core) is not null
        || GetListValue(id, core) is not null
        || GetPerson(id, core) is not null
        || GetTimeSlice(id, core) is not null
        || GetTrait(id, core) is not null
        || GetWorkItem(id, core) is not null;

    /// <summary>
    /// Whether the transaction itself creates the entity with the id.
    /// </summary>
    public bool IsCreated(Guid id) =>
        createdAssignments.ContainsKey(id)
        || createdListValues.ContainsKey(id)
        || createdPeople.ContainsKey(id)
        || createdTimeSlices.ContainsKey(id)
        || createdTraits.ContainsKey(id)
        || createdWorkItems.ContainsKey(id);

    /// <summary>
    /// The core is queried even when the transaction has created the id. Its result is only used
    /// when there is no created entry.
    /// </summary>
    public IDynamoAssignment? GetAssignment(Guid id, DynamoCore core) => Get(createdAssignments, id, core.TryGetAssignment(id));

    /// <summary>
    /// The ids of the person's assignments to the work item, as the transaction has them so far.
    /// </summary>
    public IReadOnlyList<Guid> GetAssignmentIds(IDynamoPerson person, IDynamoWorkItem workItem, DynamoCore core) =>
        [.. core.GetAssignmentIds(person.Id, workItem.Id).Where(id => GetAssignment(id, core) is not null)
            .Concat(createdAssignments.Values.Where(assignment => assignment.Person.Equals(person) && assignment.WorkItem.Equals(workItem) && !removedEntities.Contains(assignment)).Select(assignment => assignment.Id))];

    /// <summary>
    /// Checks each kind in turn and returns the first match. Removed entities are already filtered
    /// out by each Get.
    /// </summary>
    public IDynamoEntity? GetEntity(Guid id, DynamoCore core) =>
        (IDynamoEntity?)GetAssignment(id, core)
        ?? (IDynamoEntity?)GetListValue(id, core)
        ?? (IDynamoEntity?)GetPerson(id, core)
        ?? (IDynamoEntity?)GetTimeSlice(id, core)
        ?? (IDynamoEntity?)GetTrait(id, core)
        ?? GetWorkItem(id, core);

    public IDynamoListValue? GetListValue(Guid id, DynamoCore core) => Get(createdListValues, id, core.TryGetListValue(id));

    public IDynamoPerson? GetPerson(Guid id, DynamoCore core) => Get(createdPeople, id, core.TryGetPerson(id));

    /// <summary>
    /// An override from this transaction wins, even a null one. Otherwise the person's current Away
    /// is used.
    /// </summary>
    public PersonAway? GetPersonAway(IDynamoPerson person) => personAways.TryGetValue(person.Id, out var away) ? away : person.Away;

    /// <summary>
    /// A timed slice that the transaction removed counts as none.
    /// </summary>
    public IDynamoTimeSlice? GetPersonTimedSlice(IDynamoPerson person) =>
        (personTimedSlices.TryGetValue(person.Id, out var timedSlice) ? timedSlice : person.TimedSlice) is { } slice && !removedEntities.Contains(slice) ? slice : null;

    public IDynamoTimeSlice? GetTimeSlice(Guid id, DynamoCore core) => Get(createdTimeSlices, id, core.TryGetTimeSlice(id));

    /// <summary>
    /// Unlike the Get methods, this does not check removal, so a removed assignment can still be
    /// returned here.
    /// </summary>
    public IDynamoAssignment GetTimeSliceAssignment(IDynamoTimeSlice timeSlice) =>
        timeSliceAssignments.TryGetValue(timeSlice.Id, out var assignment) && assignment is not null ? assignment : timeSlice.Assignment;

    /// <summary>
    /// Gives the transaction's range when it has set one, and the slice's stored range otherwise.
    /// </summary>
    public DateTimeOffsetRange GetTimeSliceRange(IDynamoTimeSlice timeSlice) =>
        timeSliceRanges.TryGetValue(timeSlice.Id, out var range) ? range : timeSlice.Range;

    public IDynamoTrait? GetTrait(Guid id, DynamoCore core) => Get(createdTraits, id, core.TryGetTrait(id));

    /// <summary>
    /// The value of the entity's trait, as the transaction has it so far (null when there is none).
    /// </summary>
    public object? GetTraitValue(IDynamoEntity entity, IDynamoTrait trait, DynamoCore core) =>
        traitValues.TryGetValue((entity, trait), out var value) ? value : core.TryGetTraitValue(entity, trait)?.Value;

    public IDynamoWorkItem? GetWorkItem(Guid id, DynamoCore core) => Get(createdWorkItems, id, core.TryGetWorkItem(id));

    /// <summary>
    /// Records the removal of an entity along with everything that goes with it.
    /// </summary>
    public void Remove(IDynamoEntity entity, DynamoCore core)
    {
        // A false result from Add means the entity is already removed. That stops repeated
        // removals and keeps the recursion from going around in cycles.
        if (!removedEntities.Add(entity))
            return;
        // The core does not know about children this transaction created, so they are gathered
        // here. A person or work item takes its created assignments. An assignment takes the
        // created time slices currently assigned to it, with reassignments counted. A trait takes
        // its created list values and the created traits whose subject is that trait. Any other
        // kind has none.
        var createdChildren = entity switch
        {
            IDynamoPerson person => createdAssignments.Values.Where(assignment => assignment.Person.Equals(person)).Cast<IDynamoEntity>(),
            IDynamoWorkItem workItem => createdAssignments.Values.Where(assignment => assignment.WorkItem.Equals(workItem)),
            IDynamoAssignment assignment => createdTimeSlices.Values.Where(timeSlice => GetTimeSliceAssignment(timeSlice).Equals(assignment)),
            IDynamoTrait trait => createdListValues.Values.Where(listValue => listValue.Trait.Equals(trait)).Cast<IDynamoEntity>()
                .Concat(createdTraits.Values.Where(subjectTrait => subjectTrait.Subject.IsT1 && subjectTrait.Subject.AsT1.Equals(trait))),
            _ => []
        };
        // The core's children and the created ones are listed first and then removed one by one.
        // For example, removing a person removes its assignments, and each of those then removes
        // its time slices.
        foreach (var child in core.GetChildren(entity).Concat(createdChildren).ToList())
            Remove(child, core);
    }

    /// <summary>
    /// A null is stored too, so clearing Away overrides the person's current value.
    /// </summary>
    public void SetPersonAway(IDynamoPerson person, PersonAway? away) => personAways[person.Id] = away!;

    public void SetPersonTimedSlice(IDynamoPerson person, IDynamoTimeSlice? timeSlice) => personTimedSlices[person.Id] = timeSlice;

    /// <summary>
    /// Overrides the assignment that GetTimeSliceAssignment and Remove see for this slice.
    /// </summary>
    public void SetTimeSliceAssignment(IDynamoTimeSlice timeSlice, IDynamoAssignment assignment) => timeSliceAssignments[timeSlice.Id] = assignment;

    public void SetTimeSliceRange(IDynamoTimeSlice timeSlice, DateTimeOffsetRange range) => timeSliceRanges[timeSlice.Id] = range;

    /// <summary>
    /// A null value is stored as an override, hiding whatever the core holds for this pair.
    /// </summary>
    public void SetTraitValue(IDynamoEntity entity, IDynamoTrait trait, object? value) => traitValues[(entity, trait)] = value;

    /// <summary>
    /// The change sets a change set stands for, when it was expanded earlier in this check.
    /// </summary>
    public bool TryGetExpansion(int index, out IReadOnlyList<IDynamoChangeSet> expansion) =>
        changeSetExpansions.TryGetValue(index, out expansion!);

    /// <summary>
    /// Overwrites any expansion stored earlier for the same index.
    /// </summary>
    public void SetExpansion(int index, IReadOnlyList<IDynamoChangeSet> expansion) => changeSetExpansions[index] = expansion;

    /// <summary>
    /// A created entry takes precedence over the existing one. Either way, a removed entity gives
    /// null.
    /// </summary>
    T? Get<T>(Dictionary<Guid, T> created, Guid id, T? existing) where T : class, IDynamoEntity =>
        (created.TryGetValue(id, out var entity) ? entity : existing) is { } found && !removedEntities.Contains(found) ? found : null;
}
