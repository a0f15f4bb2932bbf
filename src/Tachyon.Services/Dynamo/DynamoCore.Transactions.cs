/*
 * Checks and applies transactions of change sets against the core's entity graph. ApplyTransaction
 * blocks on the async ApplyTransactionIterative, which holds the write lock while it builds an
 * overlay stamped with one moment and checks every change set in order. Timing change sets are
 * expanded into lower-level change sets, and each expanded one is validated with
 * ValidateChangeSet, which records its effects in the overlay so later change sets see them. A
 * rejection logs, raises TransactionRejected and throws before anything is applied. A pass raises
 * TransactionApplying, applies the change sets with the same overlay, raises TransactionApplied,
 * and then waits for enlistments outside the lock; ValidateTransaction runs the same check under
 * Read with a throwaway overlay.
 */
using Microsoft.Extensions.Logging;
using Tachyon.Data;

namespace Tachyon.Services.Dynamo;

/// <summary>
/// Transactions: each is checked in full against an overlay of its own pending changes, and only a
/// transaction that passes is applied, under the write lock.
/// </summary>
public partial class DynamoCore
{
    /// <inheritdoc/>
    public void ApplyTransaction(DynamoTransaction transaction, CancellationToken cancellationToken = default) =>
        Task.Run(() => ApplyTransactionIterative(transaction, allowRecursion: true, cancellationToken), cancellationToken).GetAwaiter().GetResult();

    /// <inheritdoc/>
    public void Initialize(IReadOnlyList<IDynamoChangeSet> changeSets, CancellationToken cancellationToken) =>
        Task.Run(() => InitializeAsync(changeSets, cancellationToken), cancellationToken).GetAwaiter().GetResult();

    /// <inheritdoc/>
    public (DynamoTransactionRejection Code, int ChangeSetIndex) ValidateTransaction(DynamoTransaction transaction, CancellationToken cancellationToken = default) =>
        Read(() => ValidateTransactionIterative(transaction, cancellationToken));

    /// <summary>
    /// Checks the transaction and, when it passes, applies it and raises the events; a rejected
    /// transaction leaves the graph as it was and throws <see cref="DynamoTransactionRejectedException"/>.
    /// Completes once everyone who enlisted while it was applying has signalled.
    /// </summary>
    /// <param name="allowRecursion">
    /// Whether the transaction may be applied from a handler of another transaction's events, inside
    /// that transaction's hold on the core.
    /// </param>
    private async Task ApplyTransactionIterative(DynamoTransaction transaction, bool allowRecursion, CancellationToken cancellationToken)
    {
        // Only callers that pass false can take this branch; ApplyTransaction passes true, so for
        // it the lock decides alone whether a nested application waits or proceeds.
        if (!allowRecursion && ReaderWriterLock.IsWriteLockHeld)
            throw new InvalidOperationException("A transaction cannot be applied while another is being applied.");
        // Declared outside the using block so that the wait for enlisted parties happens after the
        // write lock is released, not while holding it.
        Task enlistments;
        // Disposing the lock handle releases the lock on every exit from the block, including the
        // throw for a rejected transaction.
        using (await ReaderWriterLock.WriteLockAsync(cancellationToken))
        {
            // Every Now the expansion uses comes from this one timestamp, so a slice stopped and a
            // slice started by the same StartTiming meet at exactly the same instant.
            var overlay = new DynamoTransactionOverlay(transaction.ChangeSets, timeProvider.GetUtcNow());
            // Validation fills this overlay with the pending entities and the expansions stored by
            // SetExpansion, and the same overlay is then handed to ApplyChangeSets, so application
            // follows exactly what was checked.
            var (rejection, index) = ValidateTransactionIterative(overlay, cancellationToken);
            if (rejection is not DynamoTransactionRejection.None)
            {
                // Nothing has been applied at this point, so the graph is unchanged; the index is
                // that of the transaction's own change set, not of an expanded one.
                logger.LogInformation("Rejected a transaction ({Reason}): {Rejection} at change set {Index}", transaction.Reason, rejection, index);
                Raise(TransactionRejected, new DynamoCoreTransactionRejectedEventArgs { Transaction = transaction, OffendingChangeSetIndex = index, Rejection = rejection });
                throw new DynamoTransactionRejectedException(rejection, index);
            }
            // Handlers of TransactionApplying can enlist on these args while Raise runs them.
            var applying = new DynamoCoreTransactionApplyingEventArgs { Transaction = transaction };
            Raise(TransactionApplying, applying);
            // Sealed only after every handler has run, so the returned task covers all enlistments
            // made while applying; it is awaited after the lock is dropped.
            enlistments = applying.Seal();
            // Events are raised for the applied changes here, still inside the write lock.
            ApplyChangeSets(transaction.ChangeSets, suppressEvents: false, overlay);
            Raise(TransactionApplied, new DynamoCoreTransactionEventArgs { Transaction = transaction });
        }
        // The transaction counts as complete only when the enlisted parties have signalled;
        // ConfigureAwait(false) keeps the continuation off any captured context.
        await enlistments.ConfigureAwait(false);
    }

    /// <summary>
    /// Used by the public ValidateTransaction; its overlay is built fresh and discarded, so the
    /// check never reaches ApplyChangeSets.
    /// </summary>
    private (DynamoTransactionRejection Code, int ChangeSetIndex) ValidateTransactionIterative(DynamoTransaction transaction, CancellationToken cancellationToken) =>
        ValidateTransactionIterative(new DynamoTransactionOverlay(transaction.ChangeSets, timeProvider.GetUtcNow()), cancellationToken);

    /// <summary>
    /// Checks the change sets one after another, each against the graph as the ones before it
    /// leave it, and reports the first that cannot be applied (with index -1 when all can).
    /// </summary>
    private (DynamoTransactionRejection Code, int ChangeSetIndex) ValidateTransactionIterative(DynamoTransactionOverlay overlay, CancellationToken cancellationToken)
    {
        // The loop counter is the overlay's own ChangeSetIndex, so it stays set on the overlay
        // while Expand and ValidateChangeSet consult it.
        for (overlay.ChangeSetIndex = 0; overlay.ChangeSetIndex < overlay.ChangeSets.Count; ++overlay.ChangeSetIndex)
        {
            // Cancellation is checked once per transaction change set, so a cancelled call stops
            // before the next change set rather than partway through one.
            cancellationToken.ThrowIfCancellationRequested();
            // A rejection from expansion, such as an unknown person, skips validation of the
            // expanded change sets entirely.
            var rejection = Expand(overlay.ChangeSets[overlay.ChangeSetIndex], overlay, out var expansion);
            // Expanded change sets are validated in the order Expand added them, and each records
            // into the overlay; for a StartTiming, for instance, the CreateTimeSlices finds the
            // assignment that the CreateAssignments before it just added.
            if (rejection is DynamoTransactionRejection.None)
                foreach (var changeSet in expansion)
                    if ((rejection = ValidateChangeSet(changeSet, overlay)) is not DynamoTransactionRejection.None)
                        break;
            // The first failure wins, and later change sets are never looked at.
            if (rejection is not DynamoTransactionRejection.None)
                return (rejection, overlay.ChangeSetIndex);
            // An expansion is stored only once all of its parts have passed.
            overlay.SetExpansion(overlay.ChangeSetIndex, expansion);
        }
        // -1 marks that no change set was rejected.
        return (DynamoTransactionRejection.None, -1);
    }

    /// <summary>
    /// Gives the change sets that a change set stands for: timing change sets become the time slice,
    /// assignment and person changes they make, at the transaction's moment; any other change set
    /// stands for itself.
    /// </summary>
    private DynamoTransactionRejection Expand(IDynamoChangeSet changeSet, DynamoTransactionOverlay overlay, out IReadOnlyList<IDynamoChangeSet> expansion)
    {
        // expansion refers to this same list, which the cases fill as they go; on a rejection the
        // caller ignores whatever was added.
        var changeSets = new List<IDynamoChangeSet>();
        expansion = changeSets;
        switch (changeSet)
        {
            // StartTiming expands to at most four steps, in this order: create the assignment,
            // stop the slice being timed, create the new slice, and point the person at it.
            case StartTiming startTiming:
                {
                    if (overlay.GetPerson(startTiming.PersonId, this) is not { } person)
                        return DynamoTransactionRejection.PersonNotFound;
                    // This may add a CreateAssignments before any of the timing steps, so later
                    // steps can refer to the assignment.
                    var rejection = ExpandTimingAssignment(person, startTiming.SubjectType, startTiming.SubjectId, startTiming.AssignmentId, overlay, changeSets);
                    if (rejection is not DynamoTransactionRejection.None)
                        return rejection;
                    var timedSlice = overlay.GetPersonTimedSlice(person);
                    // Starting the slice already being timed adds no timing steps; at most the
                    // assignment check has added something.
                    if (timedSlice?.Id == startTiming.TimeSliceId)
                        return DynamoTransactionRejection.None;
                    // The previous slice is stopped before the switch, and its expected current
                    // range is taken from the overlay so the later range check matches.
                    if (timedSlice is not null)
                        changeSets.Add(StopAt(timedSlice, overlay));
                    // An unknown slice id creates a zero-length slice at Now; an existing slice
                    // must already belong to the requested assignment, otherwise the timing is
                    // rejected.
                    if (overlay.GetTimeSlice(startTiming.TimeSliceId, this) is not { } timeSlice)
                        changeSets.Add(new CreateTimeSlices([new TimeSlice(startTiming.TimeSliceId, startTiming.AssignmentId, new DateTimeOffsetRange(overlay.Now, overlay.Now), new Dictionary<Guid, ITraitValue>())]));
                    else if (overlay.GetTimeSliceAssignment(timeSlice).Id != startTiming.AssignmentId)
                        return DynamoTransactionRejection.TimeSliceOwnershipViolation;
                    // From is the slice timed before (null when none), which the
                    // UpdatePersonTimingTimeSlice check compares against the person's timed slice.
                    changeSets.Add(new UpdatePersonTimingTimeSlice(person.Id, timedSlice?.Id, startTiming.TimeSliceId));
                    return DynamoTransactionRejection.None;
                }
            case StopTiming stopTiming:
                {
                    if (overlay.GetPerson(stopTiming.PersonId, this) is not { } person)
                        return DynamoTransactionRejection.PersonNotFound;
                    // A person who is not timing anything expands to no change sets, so StopTiming
                    // then succeeds without effect.
                    if (overlay.GetPersonTimedSlice(person) is { } timedSlice)
                    {
                        changeSets.Add(StopAt(timedSlice, overlay));
                        changeSets.Add(new UpdatePersonTimingTimeSlice(person.Id, timedSlice.Id, null));
                    }
                    return DynamoTransactionRejection.None;
                }
            case ChangeTiming changeTiming:
                {
                    if (overlay.GetPerson(changeTiming.PersonId, this) is not { } person)
                        return DynamoTransactionRejection.PersonNotFound;
                    if (overlay.GetTimeSlice(changeTiming.TimeSliceId, this) is not { } timeSlice)
                        return DynamoTransactionRejection.TimeSliceNotFound;
                    var fromAssignment = overlay.GetTimeSliceAssignment(timeSlice);
                    // Changing timing only applies to a slice on the person's own assignments.
                    if (!fromAssignment.Person.Equals(person))
                        return DynamoTransactionRejection.TimeSliceOwnershipViolation;
                    var rejection = ExpandTimingAssignment(person, changeTiming.SubjectType, changeTiming.SubjectId, changeTiming.AssignmentId, overlay, changeSets);
                    // The slice moves only when the target differs from its current assignment;
                    // the move is checked again in ValidateChangeSet against FromAssignmentId.
                    if (rejection is DynamoTransactionRejection.None && fromAssignment.Id != changeTiming.AssignmentId)
                        changeSets.Add(new UpdateTimeSlicesAssignment([timeSlice.Id], fromAssignment.Id, changeTiming.AssignmentId));
                    return rejection;
                }
            default:
                changeSets.Add(changeSet);
                return DynamoTransactionRejection.None;
        }
    }

    /// <summary>
    /// Checks that the assignment timing is to go to fits the subject and the person, adding its
    /// creation when the subject is a work item the person has no such assignment to yet.
    /// </summary>
    private DynamoTransactionRejection ExpandTimingAssignment(IDynamoPerson person, BuiltInType subjectType, Guid subjectId, Guid assignmentId, DynamoTransactionOverlay overlay, List<IDynamoChangeSet> changeSets)
    {
        // An existing assignment must be the person's, and the subject must be that assignment or
        // its work item; for example, subject (WorkItem, W) passes for an assignment on W, while
        // (WorkItem, X) gives TimingSubjectInvalid.
        if (overlay.GetAssignment(assignmentId, this) is { } assignment)
        {
            if (!assignment.Person.Equals(person))
                return DynamoTransactionRejection.TimeSliceOwnershipViolation;
            return (subjectType, subjectId) == (BuiltInType.Assignment, assignment.Id) || (subjectType, subjectId) == (BuiltInType.WorkItem, assignment.WorkItem.Id)
                ? DynamoTransactionRejection.None
                : DynamoTransactionRejection.TimingSubjectInvalid;
        }
        // With no such assignment, only a work item subject can lead to one being made; naming an
        // assignment that does not exist is reported as not found.
        if (subjectType is BuiltInType.Assignment)
            return DynamoTransactionRejection.AssignmentNotFound;
        if (subjectType is not BuiltInType.WorkItem)
            return DynamoTransactionRejection.TimingSubjectInvalid;
        if (overlay.GetWorkItem(subjectId, this) is not { } workItem)
            return DynamoTransactionRejection.WorkItemNotFound;
        // The known ids are the pair's assignments as the overlay sees them now, so the
        // ConcurrencyViolation check in CreateAssignments passes for this generated creation.
        changeSets.Add(new CreateAssignments([new Assignment(assignmentId, workItem.Id, person.Id, new Dictionary<Guid, ITraitValue>())], overlay.GetAssignmentIds(person, workItem, this)));
        return DynamoTransactionRejection.None;
    }

    /// <summary>
    /// Ends a time slice being timed at the transaction's moment.
    /// </summary>
    private static UpdateTimeSliceRange StopAt(IDynamoTimeSlice timeSlice, DynamoTransactionOverlay overlay)
    {
        // The from-values are the slice's current range, matching what the UpdateTimeSliceRange
        // check expects.
        var range = overlay.GetTimeSliceRange(timeSlice);
        // The new end is Now, but never earlier than the start; with a start at t=100 and Now at
        // t=90, the end becomes 100 and the range stays valid.
        return new UpdateTimeSliceRange(timeSlice.Id, range.Start, range.End, range.Start, overlay.Now > range.Start ? overlay.Now : range.Start);
    }

    /// <summary>
    /// Checks one change set against the graph as the overlay has it, recording its changes in the
    /// overlay when it passes.
    /// </summary>
    private DynamoTransactionRejection ValidateChangeSet(IDynamoChangeSet changeSet, DynamoTransactionOverlay overlay)
    {
        // Each case either returns the first rejection it meets or records its effect in the
        // overlay for the change sets after it.
        switch (changeSet)
        {
            case CreateTraits createTraits:
                {
                    // Values are checked in a second pass, after every trait of the change set is
                    // in the overlay, so a value on one new trait may use another new trait of the
                    // same change set whatever their order.
                    var created = new List<(IDynamoTrait Entity, Trait Trait)>();
                    foreach (var trait in createTraits.Traits)
                    {
                        // The `is var rejection` pattern always matches and only names the result,
                        // so the second condition does the test.
                        if (ValidateCreation(trait.Id, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                            return rejection;
                        // A trait about the list values of another trait comes after it.
                        if (SubjectOf(trait.Subject, id => overlay.GetTrait(id, this)) is not { } subject)
                            return DynamoTransactionRejection.TraitSubjectInvalid;
                        // The data type is fixed here from the request, and later value checks on
                        // this trait rely on it.
                        var entity = new DynamoTrait(new() { Id = trait.Id, Subject = subject, DataType = trait.DataType });
                        overlay.Add(entity);
                        created.Add((entity, trait));
                    }
                    foreach (var (entity, trait) in created)
                        if (ValidateTraitValues(entity, trait.TraitValues, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                            return rejection;
                    return DynamoTransactionRejection.None;
                }
            // The owning trait may be one created earlier in the same transaction, since lookups
            // go through the overlay.
            case CreateListValues createListValues:
                foreach (var listValue in createListValues.ListValues)
                {
                    if (ValidateCreation(listValue.Id, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                        return rejection;
                    if (overlay.GetTrait(listValue.TraitId, this) is not { } trait)
                        return DynamoTransactionRejection.TraitNotFound;
                    // The list value is added to the overlay before its own trait values are
                    // checked, so those values are checked against the list value as an entity
                    // already present.
                    var entity = new DynamoListValue(new() { Id = listValue.Id, Trait = trait });
                    overlay.Add(entity);
                    if ((rejection = ValidateTraitValues(entity, listValue.TraitValues, overlay)) is not DynamoTransactionRejection.None)
                        return rejection;
                }
                return DynamoTransactionRejection.None;
            // People have nothing to check beyond a new id and their trait values.
            case CreatePeople createPeople:
                foreach (var person in createPeople.People)
                {
                    if (ValidateCreation(person.Id, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                        return rejection;
                    var entity = new DynamoPerson(new() { Id = person.Id });
                    overlay.Add(entity);
                    if ((rejection = ValidateTraitValues(entity, person.TraitValues, overlay)) is not DynamoTransactionRejection.None)
                        return rejection;
                }
                return DynamoTransactionRejection.None;
            // Work items are handled the same way as people.
            case CreateWorkItems createWorkItems:
                foreach (var workItem in createWorkItems.WorkItems)
                {
                    if (ValidateCreation(workItem.Id, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                        return rejection;
                    var entity = new DynamoWorkItem(new() { Id = workItem.Id });
                    overlay.Add(entity);
                    if ((rejection = ValidateTraitValues(entity, workItem.TraitValues, overlay)) is not DynamoTransactionRejection.None)
                        return rejection;
                }
                return DynamoTransactionRejection.None;
            // Both ends of an assignment must exist, in the graph or earlier in this transaction.
            case CreateAssignments createAssignments:
                foreach (var assignment in createAssignments.Assignments)
                {
                    if (ValidateCreation(assignment.Id, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                        return rejection;
                    if (overlay.GetPerson(assignment.PersonId, this) is not { } person)
                        return DynamoTransactionRejection.PersonNotFound;
                    if (overlay.GetWorkItem(assignment.WorkItemId, this) is not { } workItem)
                        return DynamoTransactionRejection.WorkItemNotFound;
                    // The sender names the assignments of the pair it knew of; one it did not know of
                    // was made meanwhile.
                    if (overlay.GetAssignmentIds(person, workItem, this).Except(createAssignments.KnownAssignmentIds).Any())
                        return DynamoTransactionRejection.ConcurrencyViolation;
                    // The entity holds the resolved person and work item.
                    var entity = new DynamoAssignment(new(assignment.Id, person, workItem));
                    overlay.Add(entity);
                    if ((rejection = ValidateTraitValues(entity, assignment.TraitValues, overlay)) is not DynamoTransactionRejection.None)
                        return rejection;
                }
                return DynamoTransactionRejection.None;
            // A slice can only be created on an assignment that exists.
            case CreateTimeSlices createTimeSlices:
                foreach (var timeSlice in createTimeSlices.TimeSlices)
                {
                    if (ValidateCreation(timeSlice.Id, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                        return rejection;
                    if (overlay.GetAssignment(timeSlice.AssignmentId, this) is not { } assignment)
                        return DynamoTransactionRejection.AssignmentNotFound;
                    // A zero-length range passes, which is the kind of slice StartTiming creates.
                    if (timeSlice.Range.End < timeSlice.Range.Start)
                        return DynamoTransactionRejection.TimeSliceRangeInvalid;
                    var entity = new DynamoTimeSlice(new() { Id = timeSlice.Id, Assignment = assignment, Range = timeSlice.Range });
                    overlay.Add(entity);
                    if ((rejection = ValidateTraitValues(entity, timeSlice.TraitValues, overlay)) is not DynamoTransactionRejection.None)
                        return rejection;
                }
                return DynamoTransactionRejection.None;
            // Deletions are recorded one by one, so a later id in the list is looked up after the
            // earlier ones are removed from the overlay.
            case DeleteEntities deleteEntities:
                foreach (var id in deleteEntities.Ids)
                {
                    // An entity that is not there was deleted since the sender saw it.
                    if (overlay.GetEntity(id, this) is not { } entity)
                        return DynamoTransactionRejection.ConcurrencyViolation;
                    overlay.Remove(entity, this);
                }
                return DynamoTransactionRejection.None;
            // Each update case resolves its entity through the overlay and reports the missing
            // entity type when it is not found.
            case UpdateTraitTraitValues update:
                return overlay.GetTrait(update.TraitId, this) is { } updatedTrait ? ValidateTraitValueChanges(updatedTrait, update.TraitValueChanges, overlay) : DynamoTransactionRejection.TraitNotFound;
            case UpdateListValueTraitValues update:
                return overlay.GetListValue(update.ListValueId, this) is { } listValueEntity ? ValidateTraitValueChanges(listValueEntity, update.TraitValueChanges, overlay) : DynamoTransactionRejection.ListValueNotFound;
            case UpdatePersonTraitValues update:
                return overlay.GetPerson(update.PersonId, this) is { } personEntity ? ValidateTraitValueChanges(personEntity, update.TraitValueChanges, overlay) : DynamoTransactionRejection.PersonNotFound;
            case UpdateWorkItemTraitValues update:
                return overlay.GetWorkItem(update.WorkItemId, this) is { } workItemEntity ? ValidateTraitValueChanges(workItemEntity, update.TraitValueChanges, overlay) : DynamoTransactionRejection.WorkItemNotFound;
            case UpdateAssignmentTraitValues update:
                return overlay.GetAssignment(update.AssignmentId, this) is { } assignmentEntity ? ValidateTraitValueChanges(assignmentEntity, update.TraitValueChanges, overlay) : DynamoTransactionRejection.AssignmentNotFound;
            case UpdateTimeSliceTraitValues update:
                return overlay.GetTimeSlice(update.TimeSliceId, this) is { } timeSliceEntity ? ValidateTraitValueChanges(timeSliceEntity, update.TraitValueChanges, overlay) : DynamoTransactionRejection.TimeSliceNotFound;
            // The target assignment is resolved once, and each listed slice is then checked and
            // moved in turn; a failure partway rejects the whole transaction.
            case UpdateTimeSlicesAssignment update:
                {
                    if (overlay.GetAssignment(update.ToAssignmentId, this) is not { } toAssignment)
                        return DynamoTransactionRejection.AssignmentNotFound;
                    foreach (var id in update.TimeSliceIds)
                    {
                        if (overlay.GetTimeSlice(id, this) is not { } timeSlice)
                            return DynamoTransactionRejection.TimeSliceNotFound;
                        var fromAssignment = overlay.GetTimeSliceAssignment(timeSlice);
                        // Each slice must still be on the assignment the sender expected.
                        if (fromAssignment.Id != update.FromAssignmentId)
                            return DynamoTransactionRejection.ConcurrencyViolation;
                        // A time slice is part of its person's timeline and cannot move to another's.
                        if (!fromAssignment.Person.Equals(toAssignment.Person))
                            return DynamoTransactionRejection.TimeSliceOwnershipViolation;
                        overlay.SetTimeSliceAssignment(timeSlice, toAssignment);
                    }
                    return DynamoTransactionRejection.None;
                }
            case UpdateTimeSliceRange update:
                {
                    if (overlay.GetTimeSlice(update.TimeSliceId, this) is not { } timeSlice)
                        return DynamoTransactionRejection.TimeSliceNotFound;
                    // The end of a slice being timed moves every second, so only its start is compared.
                    var range = overlay.GetTimeSliceRange(timeSlice);
                    // A slice counts as timed when it is its person's current timed slice in the
                    // overlay.
                    var isTimed = overlay.GetTimeSliceAssignment(timeSlice).Person is { } person && timeSlice.Equals(overlay.GetPersonTimedSlice(person));
                    // Because && binds tighter than ||, a mismatched start always rejects, while a
                    // mismatched end rejects only for a slice that is not being timed.
                    if (range.Start != update.FromStart || !isTimed && range.End != update.FromEnd)
                        return DynamoTransactionRejection.ConcurrencyViolation;
                    // Equal ends pass, which allows StopAt's clamped range.
                    if (update.ToEnd < update.ToStart)
                        return DynamoTransactionRejection.TimeSliceRangeInvalid;
                    overlay.SetTimeSliceRange(timeSlice, update.ToValue);
                    return DynamoTransactionRejection.None;
                }
            // This is the last step of a StartTiming or StopTiming expansion and records which
            // slice the person times.
            case UpdatePersonTimingTimeSlice update:
                {
                    if (overlay.GetPerson(update.PersonId, this) is not { } person)
                        return DynamoTransactionRejection.PersonNotFound;
                    // Both sides are null when the person was not timing and the sender expected
                    // that.
                    if (overlay.GetPersonTimedSlice(person)?.Id != update.FromTimingTimeSliceId)
                        return DynamoTransactionRejection.ConcurrencyViolation;
                    IDynamoTimeSlice? timeSlice = null;
                    // A null target stops timing; a non-null one must be an existing slice on the
                    // person's own assignments.
                    if (update.ToTimingTimeSliceId is { } timeSliceId)
                    {
                        if ((timeSlice = overlay.GetTimeSlice(timeSliceId, this)) is null)
                            return DynamoTransactionRejection.TimeSliceNotFound;
                        if (!overlay.GetTimeSliceAssignment(timeSlice).Person.Equals(person))
                            return DynamoTransactionRejection.TimeSliceOwnershipViolation;
                    }
                    overlay.SetPersonTimedSlice(person, timeSlice);
                    return DynamoTransactionRejection.None;
                }
            case UpdatePersonAway update:
                {
                    if (overlay.GetPerson(update.PersonId, this) is not { } person)
                        return DynamoTransactionRejection.PersonNotFound;
                    // The static Equals treats two nulls as equal, so a sender that expected no
                    // away value matches a person with none.
                    if (!Equals(overlay.GetPersonAway(person), update.FromValue))
                        return DynamoTransactionRejection.ConcurrencyViolation;
                    // A person cannot have left later than now.
                    if (update.ToValue is { Left: var left } && left > overlay.Now)
                        return DynamoTransactionRejection.AwayInvalid;
                    overlay.SetPersonAway(person, update.ToValue);
                    return DynamoTransactionRejection.None;
                }
            default:
                // Timing change sets never reach here because Expand has already replaced them.
                return DynamoTransactionRejection.UnsupportedChangeSetType;
        }
    }

    /// <summary>
    /// A new entity needs an id no entity has, and no other entity of the transaction takes.
    /// </summary>
    private DynamoTransactionRejection ValidateCreation(Guid id, DynamoTransactionOverlay overlay) =>
        overlay.IsCreated(id) ? DynamoTransactionRejection.DuplicateEntity
        : overlay.Exists(id, this) ? DynamoTransactionRejection.AlreadyExists
        : DynamoTransactionRejection.None;

    /// <summary>
    /// Each value is converted to a plain object and checked in dictionary order, and every value
    /// that passes is recorded on the entity in the overlay.
    /// </summary>
    private DynamoTransactionRejection ValidateTraitValues(IDynamoEntity entity, IReadOnlyDictionary<Guid, ITraitValue> traitValues, DynamoTransactionOverlay overlay)
    {
        foreach (var (traitId, traitValue) in traitValues)
            if (ValidateTraitValue(entity, traitId, TraitValueConversions.ValueOf(traitValue), overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                return rejection;
        return DynamoTransactionRejection.None;
    }

    /// <summary>
    /// Each change is checked against the value the overlay holds when it is reached, so earlier
    /// changes in the same dictionary are already recorded.
    /// </summary>
    private DynamoTransactionRejection ValidateTraitValueChanges(IDynamoEntity entity, IReadOnlyDictionary<Guid, ITraitValueChange> changes, DynamoTransactionOverlay overlay)
    {
        foreach (var (traitId, change) in changes)
        {
            // from is compared with the current value after conversion into the core's form, so a
            // list value id compares equal to the list value entity it names.
            var (from, to) = TraitValueConversions.ValuesOf(change);
            // When the trait is unknown the comparison is skipped, and ValidateTraitValue then
            // reports TraitNotFound.
            if (overlay.GetTrait(traitId, this) is { } trait && !Equals(overlay.GetTraitValue(entity, trait, this), ToDynamoValue(trait, from, id => overlay.GetListValue(id, this))))
                return DynamoTransactionRejection.ConcurrencyViolation;
            if (ValidateTraitValue(entity, traitId, to, overlay) is var rejection && rejection is not DynamoTransactionRejection.None)
                return rejection;
        }
        return DynamoTransactionRejection.None;
    }

    /// <summary>
    /// A trait value needs a trait that can describe the entity, a value that fits the trait's data
    /// type (an id, for a data type that is an entity), and (for a list value) a list value of the
    /// trait; no value at all clears it.
    /// </summary>
    private DynamoTransactionRejection ValidateTraitValue(IDynamoEntity entity, Guid traitId, object? value, DynamoTransactionOverlay overlay)
    {
        // The trait can be one created earlier in the same transaction.
        if (overlay.GetTrait(traitId, this) is not { } trait)
            return DynamoTransactionRejection.TraitNotFound;
        if (!IsSubjectOf(trait, entity))
            return DynamoTransactionRejection.TraitSubjectInvalid;
        // A null value skips the fit check, since it means the value is being cleared.
        if (value is not null && !TraitValueConversions.Fits(trait.DataType, value))
            return DynamoTransactionRejection.TraitValueInvalid;
        var dynamoValue = ToDynamoValue(trait, value, id => overlay.GetListValue(id, this));
        // A list value must resolve to a list value of this very trait; an id that belongs to
        // another trait's list gives ListValueNotFound.
        if (trait.DataType is DataType.ListValue && value is not null && (dynamoValue is not IDynamoListValue listValue || !listValue.Trait.Equals(trait)))
            return DynamoTransactionRejection.ListValueNotFound;
        // A null value is recorded too, clearing the trait on the entity in the overlay.
        overlay.SetTraitValue(entity, trait, dynamoValue);
        return DynamoTransactionRejection.None;
    }
}
