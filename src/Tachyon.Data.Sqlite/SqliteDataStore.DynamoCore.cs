/*
 * Keeps the workspace's SQLite rows in step with the in-memory core. The constructor subscribes to
 * the core's events, and each handler copies what it needs at once and queues either a transaction
 * boundary marker or a write delegate. ProcessDynamoCoreEventsQueueAsync drains that queue. It
 * groups the writes between an Applying and an Applied marker into one database transaction, and
 * only after the commit does it complete the enlistment the core waits on. The first failed write
 * marks the store faulted, raises Faulted, stops further queueing and releases every waiting
 * enlistment. ApplyChangeSetAsync turns core change sets into row changes, and
 * ReadCoreChangeSetsAsync turns rows back into change sets for loading.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using Tachyon.Services.Dynamo;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SqliteDataStore"/> class, which keeps the workspace's rows in step
    /// with what <paramref name="dynamoCore"/> applies.
    /// </summary>
    /// <param name="dbContextFactory"> Creates the contexts connected to the workspace file. </param>
    /// <param name="dynamoCore"> The workspace's entity graph. </param>
    /// <param name="logger"> The logger. </param>
    public SqliteDataStore(IDbContextFactory<SqliteDbContext> dbContextFactory, IDynamoCore dynamoCore, ILogger<SqliteDataStore> logger)
    {
        this.dbContextFactory = dbContextFactory;
        this.dynamoCore = dynamoCore;
        this.logger = logger;
        // The queue carries two kinds of items, DynamoCoreTransactionMarker values and write
        // delegates, and their order is what groups writes into transactions.
        dynamoCoreAppliedChangesQueue = new();
        // Used as a concurrent set (the byte value is ignored). It holds every enlistment handed
        // to the core and not yet finished, so a failure or shutdown can release them all.
        enlistments = new ConcurrentDictionary<TaskCompletionSource, byte>();
        initializationLock = new();
        timingEndsAtInitialization = new();
        terminatedEvent = new();
        // Events raised before the processing loop runs still queue up, and they are written in
        // order once it starts.
        dynamoCore.TransactionApplying += DynamoCoreTransactionApplying;
        dynamoCore.ChangeSetApplied += DynamoCoreChangeSetApplied;
        dynamoCore.TimeSliceAssignmentChanged += DynamoCoreTimeSliceAssignmentChanged;
        dynamoCore.TimeSliceRangeChanged += DynamoCoreTimeSliceRangeChanged;
        dynamoCore.PersonTimingSliceChanged += DynamoCorePersonTimingSliceChanged;
        dynamoCore.TransactionApplied += DynamoCoreTransactionApplied;
        dynamoCore.TimingSlicesTick += DynamoCoreTimingSlicesTick;
    }

    /// <summary>
    /// The enlistment of the transaction the core is applying; the core raises its events for one transaction at a
    /// time, under its write lock.
    /// </summary>
    private TaskCompletionSource? applyingEnlistment;

    /// <summary>
    /// The loop writing what the core applies, once <see cref="InitializeAsync"/> has started it.
    /// </summary>
    private Task? processing;

    /// <inheritdoc/>
    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribing before CompleteAdding means no handler reaches the queue after it
            // stops taking items.
            dynamoCore.TransactionApplying -= DynamoCoreTransactionApplying;
            dynamoCore.ChangeSetApplied -= DynamoCoreChangeSetApplied;
            dynamoCore.TimeSliceAssignmentChanged -= DynamoCoreTimeSliceAssignmentChanged;
            dynamoCore.TimeSliceRangeChanged -= DynamoCoreTimeSliceRangeChanged;
            dynamoCore.PersonTimingSliceChanged -= DynamoCorePersonTimingSliceChanged;
            dynamoCore.TransactionApplied -= DynamoCoreTransactionApplied;
            dynamoCore.TimingSlicesTick -= DynamoCoreTimingSlicesTick;
            // Writes already queued are still made; the core stops waiting for any not yet made.
            dynamoCoreAppliedChangesQueue.CompleteAdding();
        }
        return true;
    }

    void DynamoCoreTransactionApplying(object? sender, DynamoCoreTransactionApplyingEventArgs e)
    {
        // Once a write has failed, the file no longer follows the core, so the core no longer waits for it.
        if (durabilityUnavailable)
            return;
        // The enlistment is kept in applyingEnlistment so the Applied handler can queue the
        // matching marker. It goes into enlistments before its marker is queued, so a failure can
        // release it even if its marker is never written.
        applyingEnlistment = e.Enlist();
        enlistments.TryAdd(applyingEnlistment, 0);
        Enqueue(new DynamoCoreTransactionMarker(DynamoCoreTransactionBoundary.Applying, applyingEnlistment));
    }

    void DynamoCoreTransactionApplied(object? sender, DynamoCoreTransactionEventArgs e)
    {
        // No Applied marker is queued when the Applying handler skipped enlisting. Resetting to
        // null keeps a later transaction from reusing this enlistment.
        if (applyingEnlistment is { } enlistment)
            Enqueue(new DynamoCoreTransactionMarker(DynamoCoreTransactionBoundary.Applied, enlistment));
        applyingEnlistment = null;
    }

    /// <summary>
    /// The change set object is captured as is and applied later on the loop's own context.
    /// </summary>
    void DynamoCoreChangeSetApplied(object? sender, DynamoCoreChangeSetEventArgs e) =>
        Enqueue(dbContext => ApplyChangeSetAsync(dbContext, e.ChangeSet));

    // Timing change sets reach the core as starts, stops and changes; these three events carry what they did to the
    // time slices and people, read here while the core still holds them so.

    void DynamoCoreTimeSliceAssignmentChanged(object? sender, DynamoCoreTimeSliceEventArgs e)
    {
        // The ID and an assignment copy are taken now, while the core's objects still hold the
        // values this event reports.
        var (timeSliceId, assignment) = (e.TimeSlice.Id, AssignmentOf(e.TimeSlice.Assignment));
        Enqueue(async dbContext =>
        {
            // The assignment row is ensured first so the time slice's new AssignmentId names an
            // existing row. A time slice with no row is left alone.
            await AddAssignmentIfNewAsync(dbContext, assignment).ConfigureAwait(false);
            if (await dbContext.TimeSlices.GetByIdAsync(timeSliceId).ConfigureAwait(false) is SqliteTimeSlice timeSlice)
                timeSlice.AssignmentId = assignment.Id;
        });
    }

    void DynamoCoreTimeSliceRangeChanged(object? sender, DynamoCoreTimeSliceEventArgs e)
    {
        var (timeSliceId, range) = (e.TimeSlice.Id, e.TimeSlice.Range);
        Enqueue(dbContext => SetTimeSliceRangeAsync(dbContext, timeSliceId, range));
    }

    void DynamoCorePersonTimingSliceChanged(object? sender, DynamoCorePersonEventArgs e)
    {
        var personId = e.Person.Id;
        // Example: a person starts timing slice S on assignment A. The queued write ensures A,
        // creates S with empty trait values if it has no row, then points the person at S. When
        // the person stops, TimedSlice is null and only the timing slice ID is set to null.
        var timedSlice = e.Person.TimedSlice is { } slice ? new TimeSlice(slice.Id, slice.Assignment.Id, slice.Range, new Dictionary<Guid, ITraitValue>()) : null;
        var assignment = e.Person.TimedSlice is { } timed ? AssignmentOf(timed.Assignment) : null;
        Enqueue(async dbContext =>
        {
            if (timedSlice is not null)
            {
                await AddAssignmentIfNewAsync(dbContext, assignment!).ConfigureAwait(false);
                if (await dbContext.TimeSlices.GetByIdAsync(timedSlice.Id).ConfigureAwait(false) is null)
                    await ApplyChangeSetAsync(dbContext, new CreateTimeSlices([timedSlice])).ConfigureAwait(false);
            }
            await ApplyChangeSetAsync(dbContext, new UpdatePersonTimingTimeSlice(personId, null, timedSlice?.Id)).ConfigureAwait(false);
        });
    }

    void DynamoCoreTimingSlicesTick(object? sender, DynamoCoreTimeSlicesEventArgs e)
    {
        // The list is built now, so later tick changes to the core's slices do not alter what this
        // write stores.
        var ranges = e.TimeSlices.Select(timeSlice => (timeSlice.Id, timeSlice.Range)).ToList();
        Enqueue(async dbContext =>
        {
            foreach (var (timeSliceId, range) in ranges)
                await SetTimeSliceRangeAsync(dbContext, timeSliceId, range).ConfigureAwait(false);
        });
    }

    /// <summary>
    /// Only IDs are copied; trait values are left empty.
    /// </summary>
    static Assignment AssignmentOf(IDynamoAssignment assignment) =>
        new(assignment.Id, assignment.WorkItem.Id, assignment.Person.Id, new Dictionary<Guid, ITraitValue>());

    /// <summary>
    /// Checking by ID keeps several events that name the same assignment from inserting it twice.
    /// </summary>
    static async Task AddAssignmentIfNewAsync(SqliteDbContext dbContext, Assignment assignment)
    {
        if (await dbContext.Assignments.GetByIdAsync(assignment.Id).ConfigureAwait(false) is null)
            await ApplyChangeSetAsync(dbContext, new CreateAssignments([assignment], [])).ConfigureAwait(false);
    }

    /// <summary>
    /// A time slice with no row is skipped without error.
    /// </summary>
    static async Task SetTimeSliceRangeAsync(SqliteDbContext dbContext, Guid timeSliceId, DateTimeOffsetRange range)
    {
        if (await dbContext.TimeSlices.GetByIdAsync(timeSliceId).ConfigureAwait(false) is SqliteTimeSlice timeSlice)
            (timeSlice.Start, timeSlice.End) = (range.Start, range.End);
    }

    /// <summary>
    /// Once the store has failed or terminatedEvent is set, events are dropped rather than queued.
    /// </summary>
    void Enqueue(object item)
    {
        if (!durabilityUnavailable && !terminatedEvent.IsSet)
            dynamoCoreAppliedChangesQueue.Enqueue(item);
    }

    /// <summary>
    /// The cast sends the call to the object overload. Without it the call would resolve to this
    /// same overload and recurse without end.
    /// </summary>
    void Enqueue(Func<SqliteDbContext, Task> write) => Enqueue((object)write);

    /// <summary>
    /// Writes what the core applies, each of its transactions as one database transaction, and each time slice tick
    /// as one of its own, until the store is disposed. A write that fails faults the store.
    /// </summary>
    private async Task ProcessDynamoCoreEventsQueueAsync()
    {
        // Null means no core transaction is open. A list collects the writes seen since the last
        // Applying marker.
        List<Func<SqliteDbContext, Task>>? transactionWrites = null;
        while (await dynamoCoreAppliedChangesQueue.OutputAvailableAsync().ConfigureAwait(false))
        {
            var item = await dynamoCoreAppliedChangesQueue.DequeueAsync().ConfigureAwait(false);
            // Trace: [Applying(E1), w1, w2, Applied(E1), t] writes w1 and w2 in one transaction,
            // completes E1, then writes t alone.
            if (item is DynamoCoreTransactionMarker { Boundary: DynamoCoreTransactionBoundary.Applying })
                transactionWrites = [];
            else if (item is Func<SqliteDbContext, Task> write && transactionWrites is not null)
                transactionWrites.Add(write);
            else if (item is DynamoCoreTransactionMarker { Boundary: DynamoCoreTransactionBoundary.Applied } marker)
            {
                // An Applied marker with no open list writes nothing, but it still completes its
                // enlistment.
                await WriteAsync(transactionWrites ?? [], marker.Enlistment).ConfigureAwait(false);
                transactionWrites = null;
            }
            else if (item is Func<SqliteDbContext, Task> tickWrite)
                await WriteAsync([tickWrite], null).ConfigureAwait(false);
        }
        // The core no longer waits for transactions that will not be written.
        foreach (var enlistment in enlistments.Keys)
            enlistment.TrySetResult();
    }

    async Task WriteAsync(IReadOnlyList<Func<SqliteDbContext, Task>> writes, TaskCompletionSource? enlistment)
    {
        try
        {
            // After a failure nothing is written, but the enlistment is still completed below so
            // the core does not hang.
            if (!durabilityUnavailable)
                await Transient(async () =>
                {
                    // A fresh context and transaction serve each group. If any write or save
                    // throws, the commit is never reached and disposing the transaction discards
                    // every write in the group.
                    await using var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false);
                    await using var dbTransaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false);
                    // Saving after each write lets a person point at a time slice added in the same transaction.
                    foreach (var write in writes)
                    {
                        await write(dbContext).ConfigureAwait(false);
                        await dbContext.SaveChangesAsync().ConfigureAwait(false);
                    }
                    await dbTransaction.CommitAsync().ConfigureAwait(false);
                }).ConfigureAwait(false);
            // The enlistment is completed only after the commit, so the core's wait ends once the
            // rows are in the file.
            enlistment?.TrySetResult();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Could not write to the workspace");
            // The flags are set before Faulted is raised, so handlers already see a faulted store,
            // and from then on Enqueue drops events.
            durabilityUnavailable = true;
            isFaulted = true;
            Faulted?.Invoke(this, new DataStoreFaultedEventArgs { Exception = ex });
            // The exception is set first, so the loop's TrySetResult below leaves this enlistment
            // faulted while every other enlistment completes normally.
            enlistment?.TrySetException(ex);
            // Transactions already queued are not written either, so the core need not wait for them.
            foreach (var queuedEnlistment in enlistments.Keys)
                queuedEnlistment.TrySetResult();
        }
        // Removal runs on both paths, so enlistments keeps only transactions still in progress.
        if (enlistment is not null)
            enlistments.TryRemove(enlistment, out _);
    }

    /// <summary>
    /// Applies one change set to the rows in <paramref name="dbContext"/>; the timing change sets, which the core
    /// carries out as other changes, leave the rows as they are. Nothing is saved here.
    /// </summary>
    internal static async Task ApplyChangeSetAsync(SqliteDbContext dbContext, IDynamoChangeSet changeSet)
    {
        // A change set type not matched by a case falls through and leaves the rows unchanged.
        switch (changeSet)
        {
            case CreateTraits createTraits:
                // The rows are added first, then each trait's values are handed to
                // ApplyTraitValueChangesAsync.
                dbContext.Traits.AddRange(createTraits.Traits.Select(trait => new SqliteTrait { Id = trait.Id, Subject = trait.Subject, DataType = trait.DataType }));
                foreach (var trait in createTraits.Traits)
                    await ApplyTraitValueChangesAsync(dbContext, BuiltInType.Trait, trait.Id, trait.TraitValues!).ConfigureAwait(false);
                break;
            case CreateListValues createListValues:
                foreach (var listValue in createListValues.ListValues)
                {
                    dbContext.ListValues.Add(new SqliteListValue(listValue.Id, listValue.TraitId));
                    await ApplyTraitValueChangesAsync(dbContext, BuiltInType.ListValue, listValue.Id, listValue.TraitValues!).ConfigureAwait(false);
                }
                break;
            case CreatePeople createPeople:
                foreach (var person in createPeople.People)
                {
                    dbContext.People.Add(new SqlitePerson { Id = person.Id });
                    await ApplyTraitValueChangesAsync(dbContext, BuiltInType.Person, person.Id, person.TraitValues!).ConfigureAwait(false);
                }
                break;
            case CreateWorkItems createWorkItems:
                foreach (var workItem in createWorkItems.WorkItems)
                {
                    dbContext.WorkItems.Add(new SqliteWorkItem { Id = workItem.Id });
                    await ApplyTraitValueChangesAsync(dbContext, BuiltInType.WorkItem, workItem.Id, workItem.TraitValues!).ConfigureAwait(false);
                }
                break;
            case CreateAssignments createAssignments:
                foreach (var assignment in createAssignments.Assignments)
                {
                    dbContext.Assignments.Add(new SqliteAssignment { Id = assignment.Id, PersonId = assignment.PersonId, WorkItemId = assignment.WorkItemId });
                    await ApplyTraitValueChangesAsync(dbContext, BuiltInType.Assignment, assignment.Id, assignment.TraitValues!).ConfigureAwait(false);
                }
                break;
            case CreateTimeSlices createTimeSlices:
                foreach (var timeSlice in createTimeSlices.TimeSlices)
                {
                    // The range is stored as separate Start and End columns.
                    dbContext.TimeSlices.Add(new SqliteTimeSlice { Id = timeSlice.Id, AssignmentId = timeSlice.AssignmentId, Start = timeSlice.Range.Start, End = timeSlice.Range.End });
                    await ApplyTraitValueChangesAsync(dbContext, BuiltInType.TimeSlice, timeSlice.Id, timeSlice.TraitValues!).ConfigureAwait(false);
                }
                break;
            case DeleteEntities deleteEntities:
                // What hangs from a deleted row goes with it; values naming it go when the workspace next opens.
                var ids = deleteEntities.Ids;
                // ExecuteDeleteAsync runs at once against the database, inside the context's open
                // transaction rather than at SaveChangesAsync. Each table is filtered by the whole
                // ID set, so one set can mix entity kinds.
                await dbContext.Traits.Where(row => ids.Contains(row.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                await dbContext.ListValues.Where(row => ids.Contains(row.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                await dbContext.People.Where(row => ids.Contains(row.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                await dbContext.WorkItems.Where(row => ids.Contains(row.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                await dbContext.Assignments.Where(row => ids.Contains(row.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                await dbContext.TimeSlices.Where(row => ids.Contains(row.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                // The tracker may still hold entities for rows just deleted. Clearing it also
                // drops any unsaved changes, and WriteAsync's save after each write keeps earlier
                // writes from being lost.
                dbContext.ChangeTracker.Clear();
                break;
            case UpdateTraitTraitValues update:
                // ToTraitValues turns the changes into the values they leave, with null for a
                // cleared value.
                await ApplyTraitValueChangesAsync(dbContext, BuiltInType.Trait, update.TraitId, ToTraitValues(update.TraitValueChanges)).ConfigureAwait(false);
                break;
            case UpdateListValueTraitValues update:
                await ApplyTraitValueChangesAsync(dbContext, BuiltInType.ListValue, update.ListValueId, ToTraitValues(update.TraitValueChanges)).ConfigureAwait(false);
                break;
            case UpdatePersonTraitValues update:
                await ApplyTraitValueChangesAsync(dbContext, BuiltInType.Person, update.PersonId, ToTraitValues(update.TraitValueChanges)).ConfigureAwait(false);
                break;
            case UpdateWorkItemTraitValues update:
                await ApplyTraitValueChangesAsync(dbContext, BuiltInType.WorkItem, update.WorkItemId, ToTraitValues(update.TraitValueChanges)).ConfigureAwait(false);
                break;
            case UpdateAssignmentTraitValues update:
                await ApplyTraitValueChangesAsync(dbContext, BuiltInType.Assignment, update.AssignmentId, ToTraitValues(update.TraitValueChanges)).ConfigureAwait(false);
                break;
            case UpdateTimeSliceTraitValues update:
                await ApplyTraitValueChangesAsync(dbContext, BuiltInType.TimeSlice, update.TimeSliceId, ToTraitValues(update.TraitValueChanges)).ConfigureAwait(false);
                break;
            case UpdateTimeSlicesAssignment update:
                // Like the deletes, this update runs at once in the database and does not go
                // through tracked entities.
                await dbContext.TimeSlices.Where(row => update.TimeSliceIds.Contains(row.Id)).ExecuteUpdateAsync(setters => setters.SetProperty(row => row.AssignmentId, update.ToAssignmentId)).ConfigureAwait(false);
                break;
            case UpdateTimeSliceRange update:
                await SetTimeSliceRangeAsync(dbContext, update.TimeSliceId, update.ToValue).ConfigureAwait(false);
                break;
            case UpdatePersonTimingTimeSlice update:
                // A person with no row is skipped. The update and the away case below only touch
                // tracked entities, and the next SaveChangesAsync writes them.
                if (await dbContext.People.GetByIdAsync(update.PersonId).ConfigureAwait(false) is SqlitePerson timingPerson)
                    timingPerson.TimingTimeSliceId = update.ToTimingTimeSliceId;
                break;
            case UpdatePersonAway update:
                if (await dbContext.People.GetByIdAsync(update.PersonId).ConfigureAwait(false) is SqlitePerson awayPerson)
                    awayPerson.Away = update.ToValue;
                break;
        }
    }

    /// <summary>
    /// The values trait value changes leave, keyed by trait ID; null where a change clears the value.
    /// </summary>
    static IReadOnlyDictionary<Guid, ITraitValue?> ToTraitValues(IReadOnlyDictionary<Guid, ITraitValueChange> changes) =>
        changes.ToDictionary(change => change.Key, change => change.Value switch
        {
            StringTraitValueChange { ToValue: { } value } stringChange => new StringTraitValue(stringChange.Type, value),
            LongTraitValueChange { ToValue: { } value } => new LongTraitValue(value),
            DoubleTraitValueChange { ToValue: { } value } => new DoubleTraitValue(value),
            DecimalTraitValueChange { ToValue: { } value } => new DecimalTraitValue(value),
            DateTimeTraitValueChange { ToValue: { } value } => new DateTimeTraitValue(value),
            TimeSpanTraitValueChange { ToValue: { } value } => new TimeSpanTraitValue(value),
            DateTimeRangeTraitValueChange { ToValue: { } value } => new DateTimeRangeTraitValue(value.Start, value.End),
            BooleanTraitValueChange { ToValue: { } value } => new BooleanTraitValue(value),
            GuidTraitValueChange { ToValue: { } value } => new GuidTraitValue(value),
            _ => (ITraitValue?)null
        });

    /// <summary>
    /// Reads the workspace's entities back as the change sets that create them, in an order the core can apply, and
    /// the end each person's timed slice had when last written.
    /// </summary>
    private static async Task<(IReadOnlyList<IDynamoChangeSet> ChangeSets, IEnumerable<(Guid PersonId, DateTimeOffset EndsAt)> TimingEnds)> ReadCoreChangeSetsAsync(SqliteDbContext dbContext, CancellationToken cancellationToken)
    {
        // Every trait value is read in one query and grouped by entity. ValuesOf gives an empty
        // dictionary for an entity with no values, and it throws if one entity holds two values
        // for the same trait.
        var traitValues = (await dbContext.TraitValues.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false))
            .ToLookup(traitValue => traitValue.ForEntityId);
        IReadOnlyDictionary<Guid, ITraitValue> ValuesOf(Guid entityId) => traitValues[entityId].ToDictionary(traitValue => traitValue.OfTraitId, traitValue => traitValue.Value);
        // A trait about the list values of another trait comes after that trait.
        var unorderedTraits = await dbContext.Traits.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        var traits = new List<SqliteTrait>();
        // Each pass adds the traits whose subject trait is already in the list. Example: A is
        // about B's list values and B has no trait subject, so the first pass adds B and the
        // second adds A. If a pass finds none ready, the rest are added as they are, so the loop
        // always ends.
        while (traits.Count < unorderedTraits.Count)
            traits.AddRange(unorderedTraits.Except(traits).Where(trait => trait.Subject is not TraitTraitSubject { TraitId: var subjectId } || traits.Any(added => added.Id == subjectId)).ToList() is { Count: > 0 } ready ? ready : unorderedTraits.Except(traits));
        var listValues = await dbContext.ListValues.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        // TimingTimeSlice is included so the end of each person's timed slice can be read below.
        var people = await dbContext.People.AsNoTracking().Include(person => person.TimingTimeSlice).ToListAsync(cancellationToken).ConfigureAwait(false);
        var workItems = await dbContext.WorkItems.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        var assignments = await dbContext.Assignments.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        var timeSlices = await dbContext.TimeSlices.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
        // Each change set comes after those it refers to: list values after traits, assignments
        // after people and work items, and time slices after assignments.
        var changeSets = new List<IDynamoChangeSet>
        {
            new CreateTraits([.. traits.Select(trait => new Trait(trait.Id, trait.Subject, trait.DataType, ValuesOf(trait.Id)))]),
            new CreateListValues([.. listValues.Select(listValue => new ListValue(listValue.Id, listValue.TraitId, ValuesOf(listValue.Id)))]),
            new CreatePeople([.. people.Select(person => new Person(person.Id, ValuesOf(person.Id)))]),
            new CreateWorkItems([.. workItems.Select(workItem => new WorkItem(workItem.Id, ValuesOf(workItem.Id)))]),
            new CreateAssignments([.. assignments.Select(assignment => new Assignment(assignment.Id, assignment.WorkItemId, assignment.PersonId, ValuesOf(assignment.Id)))], []),
            new CreateTimeSlices([.. timeSlices.Select(timeSlice => new TimeSlice(timeSlice.Id, timeSlice.AssignmentId, new DateTimeOffsetRange(timeSlice.Start, timeSlice.End), ValuesOf(timeSlice.Id)))]),
        };
        // Away and timing updates come last because a timing update names a time slice that must
        // already exist.
        changeSets.AddRange(people.Where(person => person.Away is not null).Select(person => new UpdatePersonAway(person.Id, null!, person.Away)));
        changeSets.AddRange(people.Where(person => person.TimingTimeSliceId is not null).Select(person => new UpdatePersonTimingTimeSlice(person.Id, null, person.TimingTimeSliceId)));
        // Each end is taken from the stored End column of the person's timing slice row.
        return (changeSets, people.Where(person => person.TimingTimeSlice is not null).Select(person => (person.Id, person.TimingTimeSlice!.End)).ToList());
    }
}
