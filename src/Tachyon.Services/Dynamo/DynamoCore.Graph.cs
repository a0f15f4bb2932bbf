/*
 * Holds the entity graph in id maps and parent-to-children collections, and applies change sets to
 * it. ApplyChangeSets expands each change set through an overlay, then ApplyChangeSet dispatches
 * each expanded change by kind. Each kind creates, deletes or updates entities and keeps every
 * index in step. Deletion cascades: DeleteEntity removes an entity's children and trait values,
 * then the entity, raising an event for each. Events go through Raise, which drops them while a
 * batch suppresses events and logs any handler failure. The mutated flag is shared with
 * ApplyChangeSets, so that ChangeSetApplied is raised only when something changed.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Globalization;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Expressions.Observable;
using Microsoft.Extensions.Logging;
using OneOf;
using Tachyon.Data;

namespace Tachyon.Services.Dynamo;

/// <summary>
/// The entity graph itself: creating the core, looking entities up, and applying change sets to
/// the collections.
/// </summary>
public partial class DynamoCore
{
    /// <summary>
    /// The trait values that refer to each list value, so deleting a list value can clear them.
    /// </summary>
    private readonly Dictionary<IDynamoListValue, List<IDynamoTraitValue>> referringTraitValuesByListValue = [];

    /// <summary>
    /// Every index starts empty. The prospective map is immutable, so ProspectAssignment can swap
    /// it atomically through ImmutableInterlocked. The compare info is taken from the culture
    /// current when the core is built, not from the one current at each comparison.
    /// </summary>
    public DynamoCore(ILifetimeScope lifetimeScope, IExpressionObserver expressionObserver, ICollectionObserver collectionObserver, ILogger<DynamoCore> logger, TimeProvider timeProvider)
    {
        this.lifetimeScope = lifetimeScope;
        this.expressionObserver = expressionObserver;
        this.collectionObserver = collectionObserver;
        this.logger = logger;
        this.timeProvider = timeProvider;
        compareInfo = CultureInfo.CurrentCulture.CompareInfo;
        ReaderWriterLock = new();
        timeTrackingCts = new();
        assignmentById = new();
        listValueById = new();
        personById = new();
        prospectiveAssignmentById = ImmutableDictionary<Guid, IDynamoAssignment>.Empty;
        timeSliceById = new();
        traitById = new();
        traitValueByEntityAndTrait = new();
        workItemById = new();
        assignmentsByPerson = [];
        assignmentsByWorkItem = [];
        entityTraitValuesByEntity = [];
        listValuesByTrait = [];
        // The lambdas seed an observed collection with what the plain indexes hold for that key
        // when it is first asked for, or with nothing. After that, IndexTraitValue and
        // DeleteTraitValue keep it in step.
        observedTraitValuesByEntity = new(entity => entityTraitValuesByEntity.TryGetValue(entity, out var traitValues) ? traitValues : []);
        observedTraitValuesByEntityAndTrait = new(key => traitValueByEntityAndTrait.TryGetValue(key, out var traitValue) ? [traitValue] : []);
        timeSlicesByAssignment = [];
        traitsBySubject = [];
        traitScopePlans = new();
        entityScopePlans = ImmutableDictionary<Type, ScopePlan>.Empty;
        // Starts the time tracking work without awaiting it and discards the task, so the
        // constructor returns at once.
        _ = TimeTrackingTimerWorkAsync();
    }

    /// <inheritdoc/>
    protected override bool Dispose(bool disposing)
    {
        // Only a disposing call cancels the time tracking token; the collections are left as they
        // are.
        if (disposing)
            timeTrackingCts.Cancel();
        return true;
    }

    /// <summary>
    /// A core equals only itself, whichever overload is called.
    /// </summary>
    public bool Equals(DynamoCore? other) => ReferenceEquals(this, other);

    public bool Equals(IDynamoCore? other) => ReferenceEquals(this, other);

    public override bool Equals(object? obj) => ReferenceEquals(this, obj);

    /// <summary>
    /// The identity hash is computed on the first call and cached in hashCode, which stays
    /// consistent with reference equality.
    /// </summary>
    public override int GetHashCode() => hashCode ??= System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

    #region Lookup
    /// <inheritdoc/>
    public IReadOnlyList<Guid> GetAssignmentIds(Guid personId, Guid workItemId) =>
        Read(() => personById.TryGetValue(personId, out var person) && assignmentsByPerson.TryGetValue(person, out var assignments)
            ? assignments.Where(assignment => assignment.WorkItem.Id == workItemId).Select(assignment => assignment.Id).ToList()
            : []);

    /// <inheritdoc/>
    public DynamoProspect<IDynamoAssignment> ProspectAssignment(Guid assignmentId, Guid personId, Guid workItemId)
    {
        // An existing assignment, real or prospective, is returned as it is, and then personId and
        // workItemId are not checked. Otherwise the person and work item must exist, or an
        // ArgumentException is thrown. A new assignment goes only into the prospective map, not
        // into assignmentById or the person and work item indexes.
        var assignment = Read(() => TryGetAssignment(assignmentId) ?? Create<IDynamoAssignment, DynamoAssignmentInitArgs>(new(assignmentId,
            TryGetPerson(personId) ?? throw new ArgumentException("There is no such person.", nameof(personId)),
            TryGetWorkItem(workItemId) ?? throw new ArgumentException("There is no such work item.", nameof(workItemId)))));
        // TryAdd keeps an earlier prospect under the same id rather than replacing it.
        ImmutableInterlocked.TryAdd(ref prospectiveAssignmentById, assignmentId, assignment);
        // The prospect carries a callback that removes the id from the prospective map. Until that
        // runs, TryGetAssignment finds it, and CreateAssignments can adopt it as the real
        // assignment.
        return new(assignment, () => ImmutableInterlocked.TryRemove(ref prospectiveAssignmentById, assignmentId, out _));
    }

    /// <inheritdoc/>
    public void Read(Action action) =>
        Read(() =>
        {
            // Adapts the action to the value-returning overload; the true it returns is ignored.
            action();
            return true;
        });

    /// <inheritdoc/>
    public IDynamoAssignment? TryGetAssignment(Guid id) =>
        assignmentById.TryGetValue(id, out var assignment) || prospectiveAssignmentById.TryGetValue(id, out assignment) ? assignment : null;

    /// <inheritdoc/>
    public IDynamoListValue? TryGetListValue(Guid id) => listValueById.TryGetValue(id, out var listValue) ? listValue : null;

    /// <inheritdoc/>
    public IDynamoPerson? TryGetPerson(Guid id) => personById.TryGetValue(id, out var person) ? person : null;

    /// <inheritdoc/>
    public IDynamoTimeSlice? TryGetTimeSlice(Guid id) => timeSliceById.TryGetValue(id, out var timeSlice) ? timeSlice : null;

    /// <inheritdoc/>
    public IDynamoTrait? TryGetTrait(Guid id) => traitById.TryGetValue(id, out var trait) ? trait : null;

    /// <inheritdoc/>
    public IDynamoWorkItem? TryGetWorkItem(Guid id) => workItemById.TryGetValue(id, out var workItem) ? workItem : null;

    /// <summary>
    /// Finds the one value a trait has on an entity, or null when it has none.
    /// </summary>
    internal IDynamoTraitValue? TryGetTraitValue(IDynamoEntity entity, IDynamoTrait trait) =>
        traitValueByEntityAndTrait.TryGetValue((entity, trait), out var traitValue) ? traitValue : null;

    /// <summary>
    /// Looks in the maps in a fixed order and returns the first match. Assignments come first,
    /// prospects included.
    /// </summary>
    internal IDynamoEntity? TryGetEntity(Guid id) =>
        (IDynamoEntity?)TryGetAssignment(id) ?? (IDynamoEntity?)TryGetListValue(id) ?? (IDynamoEntity?)TryGetPerson(id)
        ?? (IDynamoEntity?)TryGetTimeSlice(id) ?? (IDynamoEntity?)TryGetTrait(id) ?? TryGetWorkItem(id);

    /// <summary>
    /// The entities that go when the entity goes: a person's or work item's assignments, an
    /// assignment's time slices, and a trait's list values and the traits about its list values.
    /// </summary>
    internal IEnumerable<IDynamoEntity> GetChildren(IDynamoEntity entity) => entity switch
    {
        IDynamoPerson person => Children(assignmentsByPerson, person),
        IDynamoWorkItem workItem => Children(assignmentsByWorkItem, workItem),
        IDynamoAssignment assignment => Children(timeSlicesByAssignment, assignment),
        IDynamoTrait trait => Children(listValuesByTrait, trait).Concat(traitsBySubject.GetValueOrDefault(OneOf<Type, IDynamoTrait>.FromT1(trait)) ?? []),
        _ => []
    };

    /// <summary>
    /// A parent with no collection yields nothing rather than throwing.
    /// </summary>
    private static IEnumerable<IDynamoEntity> Children<TParent, TChild>(Dictionary<TParent, ObservableCollection<TChild>> childrenByParent, TParent parent)
        where TParent : notnull where TChild : IDynamoEntity =>
        childrenByParent.TryGetValue(parent, out var children) ? children.Cast<IDynamoEntity>() : [];
    #endregion Lookup

    #region Change Sets
    /// <summary>
    /// Applies change sets (already validated, or read back from the store) to the collections,
    /// expanding timing change sets into the changes they stand for.
    /// </summary>
    private void ApplyChangeSets(IReadOnlyList<IDynamoChangeSet> changeSets, bool suppressEvents, DynamoTransactionOverlay? overlay = null)
    {
        // Without a given overlay, one is made from these change sets at the current time. An
        // overlay passed in may already hold some expansions.
        overlay ??= new(changeSets, timeProvider.GetUtcNow());
        // Suppression covers the whole batch, and the finally block clears it even if a change
        // throws.
        eventsSuppressed = suppressEvents;
        try
        {
            for (var index = 0; index < changeSets.Count; ++index)
            {
                // Reset for each change set, so ChangeSetApplied reports only change sets whose
                // expansion actually changed something.
                mutated = false;
                // An expansion the overlay already worked out is reused; any other change set is
                // expanded now.
                if (!overlay.TryGetExpansion(index, out var expansion))
                    Expand(changeSets[index], overlay, out expansion);
                foreach (var changeSet in expansion)
                    ApplyChangeSet(changeSet);
                // The event carries the change set as given, not its expanded parts.
                if (mutated)
                    Raise(ChangeSetApplied, new DynamoCoreChangeSetEventArgs { ChangeSet = changeSets[index] });
            }
        }
        finally
        {
            eventsSuppressed = false;
        }
    }

    /// <summary>
    /// The dictionary indexers throw KeyNotFoundException for an unknown id. So every entity a
    /// change names must already exist, or be created earlier in the same expansion.
    /// </summary>
    private void ApplyChangeSet(IDynamoChangeSet changeSet)
    {
        switch (changeSet)
        {
            case CreateTraits createTraits:
                // All traits in the set are created before any trait values are applied. This lets
                // a trait carry a value of a trait listed after it. A trait whose subject is
                // another trait still needs that trait created before it, since CreateTrait
                // resolves the subject at once.
                var traits = createTraits.Traits.Select(trait => (Trait: trait, Entity: CreateTrait(trait))).ToList();
                foreach (var (trait, entity) in traits)
                    ApplyEntityTraitValueChanges(NewTraitValues(entity, trait.TraitValues));
                break;
            case CreateListValues createListValues:
                foreach (var listValue in createListValues.ListValues)
                {
                    var trait = traitById[listValue.TraitId];
                    // The list value is registered in both indexes before OnEntityCreated, so its
                    // trait values and any event handler can find it.
                    var entity = Create<IDynamoListValue, DynamoListValueInitArgs>(new() { Id = listValue.Id, Trait = trait });
                    listValueById.Add(entity.Id, entity);
                    AddChild(listValuesByTrait, trait, entity);
                    OnEntityCreated(entity, listValue.TraitValues);
                }
                break;
            case CreatePeople createPeople:
                foreach (var person in createPeople.People)
                {
                    var entity = Create<IDynamoPerson, DynamoPersonInitArgs>(new() { Id = person.Id });
                    personById.Add(entity.Id, entity);
                    OnEntityCreated(entity, person.TraitValues);
                }
                break;
            case CreateWorkItems createWorkItems:
                foreach (var workItem in createWorkItems.WorkItems)
                {
                    var entity = Create<IDynamoWorkItem, DynamoWorkItemInitArgs>(new() { Id = workItem.Id });
                    workItemById.Add(entity.Id, entity);
                    OnEntityCreated(entity, workItem.TraitValues);
                }
                break;
            case CreateAssignments createAssignments:
                foreach (var assignment in createAssignments.Assignments)
                {
                    var person = personById[assignment.PersonId];
                    var workItem = workItemById[assignment.WorkItemId];
                    // A prospect of the assignment becomes the assignment, so whoever holds it holds the real one.
                    var entity = prospectiveAssignmentById.TryGetValue(assignment.Id, out var prospect) && prospect.Person.Equals(person) && prospect.WorkItem.Equals(workItem)
                        ? prospect
                        : Create<IDynamoAssignment, DynamoAssignmentInitArgs>(new(assignment.Id, person, workItem));
                    // A duplicate id makes Dictionary.Add throw.
                    assignmentById.Add(entity.Id, entity);
                    AddChild(assignmentsByPerson, person, entity);
                    AddChild(assignmentsByWorkItem, workItem, entity);
                    OnEntityCreated(entity, assignment.TraitValues);
                }
                break;
            case CreateTimeSlices createTimeSlices:
                foreach (var timeSlice in createTimeSlices.TimeSlices)
                {
                    var assignment = assignmentById[timeSlice.AssignmentId];
                    var entity = Create<IDynamoTimeSlice, DynamoTimeSliceInitArgs>(new() { Id = timeSlice.Id, Assignment = assignment, Range = timeSlice.Range });
                    timeSliceById.Add(entity.Id, entity);
                    AddChild(timeSlicesByAssignment, assignment, entity);
                    OnEntityCreated(entity, timeSlice.TraitValues);
                }
                break;
            case DeleteEntities deleteEntities:
                // Unknown ids are skipped. So is an id already removed as a child of an earlier id
                // in the same list.
                foreach (var id in deleteEntities.Ids)
                    if (TryGetEntity(id) is { } entity)
                        DeleteEntity(entity);
                break;
            case UpdateTraitTraitValues update:
                ApplyEntityTraitValueChanges(ChangedTraitValues(traitById[update.TraitId], update.TraitValueChanges));
                break;
            case UpdateListValueTraitValues update:
                ApplyEntityTraitValueChanges(ChangedTraitValues(listValueById[update.ListValueId], update.TraitValueChanges));
                break;
            case UpdatePersonTraitValues update:
                ApplyEntityTraitValueChanges(ChangedTraitValues(personById[update.PersonId], update.TraitValueChanges));
                break;
            case UpdateWorkItemTraitValues update:
                ApplyEntityTraitValueChanges(ChangedTraitValues(workItemById[update.WorkItemId], update.TraitValueChanges));
                break;
            case UpdateAssignmentTraitValues update:
                ApplyEntityTraitValueChanges(ChangedTraitValues(assignmentById[update.AssignmentId], update.TraitValueChanges));
                break;
            case UpdateTimeSliceTraitValues update:
                ApplyEntityTraitValueChanges(ChangedTraitValues(timeSliceById[update.TimeSliceId], update.TraitValueChanges));
                break;
            case UpdateTimeSlicesAssignment update:
                var toAssignment = assignmentById[update.ToAssignmentId];
                foreach (var id in update.TimeSliceIds)
                {
                    // The cast gives access to the settable Assignment. The slice leaves its old
                    // assignment's collection before it joins the new one, raising one event per
                    // slice moved.
                    var timeSlice = (DynamoTimeSlice)timeSliceById[id];
                    RemoveChild(timeSlicesByAssignment, timeSlice.Assignment, timeSlice);
                    timeSlice.Assignment = toAssignment;
                    AddChild(timeSlicesByAssignment, toAssignment, timeSlice);
                    mutated = true;
                    Raise(TimeSliceAssignmentChanged, new DynamoCoreTimeSliceEventArgs { TimeSlice = timeSlice });
                }
                break;
            case UpdateTimeSliceRange update:
                {
                    // The whole range is replaced with the change's ToValue.
                    var timeSlice = (DynamoTimeSlice)timeSliceById[update.TimeSliceId];
                    timeSlice.Range = update.ToValue;
                    mutated = true;
                    Raise(TimeSliceRangeChanged, new DynamoCoreTimeSliceEventArgs { TimeSlice = timeSlice });
                }
                break;
            case UpdatePersonTimingTimeSlice update:
                {
                    var person = (DynamoPerson)personById[update.PersonId];
                    // A null id clears what the person is timing; any other id must name an
                    // existing time slice.
                    person.TimedSlice = update.ToTimingTimeSliceId is { } timeSliceId ? timeSliceById[timeSliceId] : null;
                    mutated = true;
                    Raise(PersonTimingSliceChanged, new DynamoCorePersonEventArgs { Person = person });
                }
                break;
            case UpdatePersonAway update:
                {
                    var person = (DynamoPerson)personById[update.PersonId];
                    person.Away = update.ToValue;
                    mutated = true;
                    Raise(PersonAwayChanged, new DynamoCorePersonEventArgs { Person = person });
                }
                break;
            default:
                // Change sets of any kind not matched above reach here; ApplyChangeSets only hands
                // over the expansion of each change set.
                throw new NotSupportedException($"Change sets of type {changeSet.Type} are expanded before they are applied.");
        }
    }

    private TEntity Create<TEntity, TInitArgs>(TInitArgs initArgs) where TEntity : IDynamoEntity
    {
        // Resolves the entity from the lifetime scope with the init args as a typed parameter. It
        // then sets Core before returning, so nothing sees the entity without its core. The cast
        // assumes the resolved entity derives from DynamoEntity.
        var entity = lifetimeScope.Resolve<TEntity>(TypedParameter.From(initArgs));
        ((DynamoEntity)(IDynamoEntity)entity).Core = this;
        return entity;
    }

    private IDynamoTrait CreateTrait(Trait trait)
    {
        // A trait subject is resolved against the traits known now. If it is unknown, SubjectOf
        // gives null and .Value throws InvalidOperationException.
        var subject = SubjectOf(trait.Subject, traitById.GetValueOrDefault);
        var entity = Create<IDynamoTrait, DynamoTraitInitArgs>(new() { Id = trait.Id, Subject = subject!.Value, DataType = trait.DataType });
        traitById.Add(entity.Id, entity);
        // A subject's group is created the first time a trait names that subject.
        if (!traitsBySubject.TryGetValue(subject.Value, out var subjectTraits))
            traitsBySubject.Add(subject.Value, subjectTraits = []);
        subjectTraits.Add(entity);
        // Null is passed here because CreateTraits applies trait values only after every trait in
        // the set exists.
        OnEntityCreated(entity, null);
        return entity;
    }

    private void DeleteEntity(IDynamoEntity entity)
    {
        switch (entity)
        {
            case IDynamoPerson person:
                // Children are deleted before the parent's own index entries are removed, so a
                // child's deletion still finds its parent's collections.
                DeleteEntities(assignmentsByPerson.GetValueOrDefault(person));
                assignmentsByPerson.Remove(person);
                personById.Remove(person.Id);
                break;
            case IDynamoWorkItem workItem:
                DeleteEntities(assignmentsByWorkItem.GetValueOrDefault(workItem));
                assignmentsByWorkItem.Remove(workItem);
                workItemById.Remove(workItem.Id);
                break;
            case IDynamoAssignment assignment:
                DeleteEntities(timeSlicesByAssignment.GetValueOrDefault(assignment));
                timeSlicesByAssignment.Remove(assignment);
                RemoveChild(assignmentsByPerson, assignment.Person, assignment);
                RemoveChild(assignmentsByWorkItem, assignment.WorkItem, assignment);
                assignmentById.Remove(assignment.Id);
                break;
            case IDynamoTimeSlice timeSlice:
                // The person timing the slice stops timing it, since it is gone.
                if (timeSlice.Assignment.Person is DynamoPerson timingPerson && timeSlice.Equals(timingPerson.TimedSlice))
                {
                    timingPerson.TimedSlice = null;
                    Raise(PersonTimingSliceChanged, new DynamoCorePersonEventArgs { Person = timingPerson });
                }
                RemoveChild(timeSlicesByAssignment, timeSlice.Assignment, timeSlice);
                timeSliceById.Remove(timeSlice.Id);
                break;
            case IDynamoTrait trait:
                // List values go first, which clears the trait values that refer to them.
                DeleteEntities(listValuesByTrait.GetValueOrDefault(trait));
                listValuesByTrait.Remove(trait);
                // Each DeleteEntity call removes the child trait from this same list through its
                // siblings step, so the list shrinks until it is empty. For example, with B and C
                // about this trait, deleting B leaves [C], and deleting C leaves [].
                if (traitsBySubject.GetValueOrDefault(OneOf<Type, IDynamoTrait>.FromT1(trait)) is { } subjectTraits)
                    while (subjectTraits.Count > 0)
                        DeleteEntity(subjectTraits[0]);
                // ToList takes a snapshot, because DeleteTraitValue removes entries from the
                // dictionary being searched.
                foreach (var traitValue in traitValueByEntityAndTrait.Values.Where(traitValue => traitValue.Trait.Equals(trait)).ToList())
                    DeleteTraitValue(traitValue);
                // The trait leaves its subject's group, which is what lets the loop above end when
                // a parent trait deletes it.
                if (traitsBySubject.TryGetValue(trait.Subject, out var siblings))
                    siblings.Remove(trait);
                traitById.Remove(trait.Id);
                break;
            case IDynamoListValue listValue:
                // The trait values that name the list value lose their value with it.
                if (referringTraitValuesByListValue.TryGetValue(listValue, out var referringTraitValues))
                    while (referringTraitValues.Count > 0)
                        DeleteTraitValue(referringTraitValues[0]);
                RemoveChild(listValuesByTrait, listValue.Trait, listValue);
                listValueById.Remove(listValue.Id);
                break;
        }
        // Each deletion removes the value from this list through RemoveChild, so the loop empties
        // it; the entity's key is then removed.
        if (entityTraitValuesByEntity.TryGetValue(entity, out var traitValues))
        {
            while (traitValues.Count > 0)
                DeleteTraitValue(traitValues[0]);
            entityTraitValuesByEntity.Remove(entity);
        }
        mutated = true;
        // Raised after all cascaded deletions, so handlers get the children's events before the
        // parent's.
        Raise(EntityDeleted, new DynamoCoreEntityEventArgs { Entity = entity });
    }

    private void OnEntityCreated(IDynamoEntity entity, IReadOnlyDictionary<Guid, ITraitValue>? traitValues)
    {
        mutated = true;
        // EntityCreated is raised before the trait values are applied. Its handlers see the entity
        // without values, and the TraitValueCreated events follow.
        Raise(EntityCreated, new DynamoCoreEntityEventArgs { Entity = entity });
        if (traitValues is not null)
            ApplyEntityTraitValueChanges(NewTraitValues(entity, traitValues));
    }

    private void Raise<TEventArgs>(EventHandler<TEventArgs>? handler, TEventArgs e)
    {
        // While a batch suppresses events, nothing is raised, but callers still set mutated.
        if (eventsSuppressed || handler is null)
            return;
        // A faulty subscriber must not leave the graph half changed.
        try
        {
            // A handler's exception is logged and swallowed, so the remaining changes in the batch
            // still apply.
            handler(this, e);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "A handler of {EventArgs} failed", typeof(TEventArgs).Name);
        }
    }
    #endregion Change Sets

    #region Trait Values
    /// <summary>
    /// Builds, for each given value, the entity, the trait, an empty slot where a previous value
    /// would go, the converted new value, and any existing trait value. ToList makes every lookup
    /// happen now, before any value is applied. An unknown trait id throws, while an unknown list
    /// value id becomes null.
    /// </summary>
    private IEnumerable<(IDynamoEntity Parent, IDynamoTrait Trait, object _, object? NewValue, IDynamoTraitValue? TraitValue)> NewTraitValues(IDynamoEntity entity, IReadOnlyDictionary<Guid, ITraitValue> traitValues) =>
        traitValues.Select(traitValue =>
        {
            var trait = traitById[traitValue.Key];
            return (entity, trait, (object)null!, ToDynamoValue(trait, TraitValueConversions.ValueOf(traitValue.Value), listValueById.GetValueOrDefault), TryGetTraitValue(entity, trait));
        }).ToList();

    private IEnumerable<(IDynamoEntity Parent, IDynamoTrait Trait, object _, object? NewValue, IDynamoTraitValue? TraitValue)> ChangedTraitValues(IDynamoEntity entity, IReadOnlyDictionary<Guid, ITraitValueChange> changes) =>
        changes.Select(change =>
        {
            var trait = traitById[change.Key];
            // The from value is passed on as converted by ValuesOf; only the to value goes through
            // ToDynamoValue.
            var (from, to) = TraitValueConversions.ValuesOf(change.Value);
            return (entity, trait, from!, ToDynamoValue(trait, to, listValueById.GetValueOrDefault), TryGetTraitValue(entity, trait));
        }).ToList();

    private void DeleteTraitValue(IDynamoTraitValue traitValue)
    {
        // Removes the trait value from every index it can be in. The observed collections are
        // touched only where TryGet finds one.
        traitValueByEntityAndTrait.Remove((traitValue.Entity, traitValue.Trait));
        UnindexTraitValueReference(traitValue);
        RemoveChild(entityTraitValuesByEntity, traitValue.Entity, traitValue);
        observedTraitValuesByEntity.TryGet(traitValue.Entity)?.Remove(traitValue);
        observedTraitValuesByEntityAndTrait.TryGet((traitValue.Entity, traitValue.Trait))?.Remove(traitValue);
        mutated = true;
        Raise(TraitValueDeleted, new DynamoCoreTraitValueEventArgs { TraitValue = traitValue });
    }

    /// <summary>
    /// Counterpart of DeleteTraitValue for everything but the (entity, trait) map, which is not
    /// touched here.
    /// </summary>
    private void IndexTraitValue(IDynamoTraitValue traitValue)
    {
        AddChild(entityTraitValuesByEntity, traitValue.Entity, traitValue);
        observedTraitValuesByEntity.TryGet(traitValue.Entity)?.Add(traitValue);
        observedTraitValuesByEntityAndTrait.TryGet((traitValue.Entity, traitValue.Trait))?.Add(traitValue);
        IndexTraitValueReference(traitValue);
    }

    private void IndexTraitValueReference(IDynamoTraitValue traitValue)
    {
        // Only values holding a list value are indexed; a list is created on the first reference.
        if (traitValue.Value is IDynamoListValue listValue)
        {
            if (!referringTraitValuesByListValue.TryGetValue(listValue, out var traitValues))
                referringTraitValuesByListValue.Add(listValue, traitValues = []);
            traitValues.Add(traitValue);
        }
    }

    private void UnindexTraitValueReference(IDynamoTraitValue traitValue)
    {
        // Finds the list value through the trait value's current Value. So this must run while the
        // trait value still holds the list value it was indexed under.
        if (traitValue.Value is IDynamoListValue listValue && referringTraitValuesByListValue.TryGetValue(listValue, out var traitValues))
        {
            traitValues.Remove(traitValue);
            // The key is dropped once nothing refers to the list value.
            if (traitValues.Count == 0)
                referringTraitValuesByListValue.Remove(listValue);
        }
    }

    /// <summary>
    /// Like OnTraitValueUpdated, this marks the change set as having changed something even when
    /// the event is suppressed.
    /// </summary>
    private void OnTraitValueCreated(IDynamoTraitValue traitValue)
    {
        mutated = true;
        Raise(TraitValueCreated, new DynamoCoreTraitValueEventArgs { TraitValue = traitValue });
    }

    private void OnTraitValueUpdated(IDynamoTraitValue traitValue)
    {
        mutated = true;
        Raise(TraitValueUpdated, new DynamoCoreTraitValueEventArgs { TraitValue = traitValue });
    }

    /// <summary>
    /// Turns a trait value as the data has it into the value the graph holds: a list value id
    /// becomes the list value itself.
    /// </summary>
    private static object? ToDynamoValue(IDynamoTrait trait, object? value, Func<Guid, IDynamoListValue?> getListValue) =>
        trait.DataType is DataType.ListValue && value is Guid listValueId ? getListValue(listValueId) : value;

    /// <summary>
    /// The subject of a trait as the graph has it: the entity type, or the trait whose list values
    /// it describes (null when that trait is unknown).
    /// </summary>
    private static OneOf<Type, IDynamoTrait>? SubjectOf(ITraitSubject subject, Func<Guid, IDynamoTrait?> getTrait) => subject switch
    {
        BuiltInTraitSubject { BuiltInType: var builtInType } => EntityTypeOf(builtInType),
        TraitTraitSubject { TraitId: var traitId } when getTrait(traitId) is { } trait => OneOf<Type, IDynamoTrait>.FromT1(trait),
        _ => default(OneOf<Type, IDynamoTrait>?)
    };

    /// <summary>
    /// Built-in types other than the five named map to the list value interface type.
    /// </summary>
    private static OneOf<Type, IDynamoTrait> EntityTypeOf(BuiltInType builtInType) => builtInType switch
    {
        BuiltInType.Person => personSubject,
        BuiltInType.WorkItem => workItemSubject,
        BuiltInType.Assignment => assignmentSubject,
        BuiltInType.TimeSlice => timeSliceSubject,
        BuiltInType.Trait => traitSubject,
        _ => typeof(IDynamoListValue)
    };

    /// <summary>
    /// Whether the trait can have a value on the entity: the entity is of the trait's subject type,
    /// or is a list value of the trait the trait is about.
    /// </summary>
    private static bool IsSubjectOf(IDynamoTrait trait, IDynamoEntity entity) =>
        trait.Subject.Match(type => type.IsInstanceOfType(entity), subjectTrait => entity is IDynamoListValue listValue && listValue.Trait.Equals(subjectTrait));
    #endregion Trait Values

    #region Time Tracking
    /// <summary>
    /// Moves the end of every time slice being timed up to now.
    /// </summary>
    private async Task TimingSlicesTickAsync(CancellationToken cancellationToken)
    {
        // Holds the write lock for the whole tick, so no change set runs while ends move.
        using var writeLockHolder = await ReaderWriterLock.WriteLockAsync(cancellationToken);
        // One reading of the clock, so every timed slice gets the same end.
        var now = timeProvider.GetUtcNow();
        // OfType drops people timing nothing, whose TimedSlice is null.
        var timingSlices = personById.Values.Select(person => person.TimedSlice).OfType<DynamoTimeSlice>().ToList();
        // With nobody timing, no event is raised.
        if (timingSlices.Count == 0)
            return;
        foreach (var timeSlice in timingSlices)
            if (timeSlice.Range.End < now)
                timeSlice.Range = new(timeSlice.Range.Start, now);
        // The event lists every timed slice, including any whose end did not move, and mutated is
        // not set here.
        Raise(TimingSlicesTick, new DynamoCoreTimeSlicesEventArgs { TimeSlices = timingSlices });
    }
    #endregion Time Tracking
}
