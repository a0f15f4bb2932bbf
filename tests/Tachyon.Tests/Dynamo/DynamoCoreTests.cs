/*
 * Exercises the workspace's dynamo core as the container builds it, with a FakeTimeProvider in
 * place of TimeProvider so time moves only when a test advances it. Tests apply transactions, each
 * holding ordered change sets, a description and an acting person id or null. Results are read
 * back through live queries and TryGet lookups. The tests cover queries that follow later
 * transactions and raise change notifications, a rejection that applies nothing and names the
 * failing change set, a timed slice whose end tracks the clock, and deletions that cascade or
 * clear references. Each test gets its own container and workspace scope, disposed afterwards.
 */
using System.Collections.Specialized;
using Autofac;
using Microsoft.Extensions.Time.Testing;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Dynamo;

/// <summary>
/// The entity graph of a workspace, resolved as <see cref="ContainerConfiguration"/> registers it,
/// with a fake clock.
/// </summary>
public sealed class DynamoCoreTests : IDisposable
{
    static readonly DateTimeOffset start = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Shared empty trait-value map for entities created without trait values.
    /// </summary>
    static readonly Dictionary<Guid, ITraitValue> none = [];

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets fresh ids.
    /// </summary>
    readonly Guid personId = Guid.NewGuid(), workItemId = Guid.NewGuid(), assignmentId = Guid.NewGuid(), timeSliceId = Guid.NewGuid(), nameTraitId = Guid.NewGuid();
    readonly FakeTimeProvider time = new(start);
    readonly IContainer container;
    readonly ILifetimeScope workspace;
    readonly IDynamoCore core;

    public DynamoCoreTests()
    {
        var builder = new ContainerBuilder().RegisterTachyonServices();
        // Registered after the program's services; Autofac resolves the last registration, so the
        // core sees the fake clock.
        builder.RegisterInstance(time).As<TimeProvider>();
        container = builder.Build();
        // Workspace services live in a child scope, so the core is resolved from that scope.
        workspace = container.BeginLifetimeScope(workspaceBuilder => workspaceBuilder.RegisterWorkspace());
        core = workspace.Resolve<IDynamoCore>();
    }

    public void Dispose()
    {
        // The scope is disposed before the container that owns it.
        workspace.Dispose();
        container.Dispose();
    }

    /// <summary>
    /// A person, a named work item, an assignment and a time slice, with the person timing it.
    /// </summary>
    DynamoTransaction StartingWork() => new(
    [
        new CreateTraits([new Trait(nameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none)]),
        new CreatePeople([new Person(personId, none)]),
        new CreateWorkItems([new WorkItem(workItemId, new Dictionary<Guid, ITraitValue> { [nameTraitId] = new StringTraitValue(DataType.SingleLineText, "Write the report") })]),
        new CreateAssignments([new Assignment(assignmentId, workItemId, personId, none)], []),
        new CreateTimeSlices([new TimeSlice(timeSliceId, assignmentId, new DateTimeOffsetRange(start, start), none)]),
        new StartTiming(personId, BuiltInType.WorkItem, workItemId, timeSliceId, assignmentId),
    ], "start", personId);

    [Fact]
    public async Task AppliedTransactionIsReadBackThroughQueries()
    {
        await core.ApplyTransactionAsync(StartingWork());

        using var timeSlices = await core.QueryEntitiesAsync(new BuiltInEntityScope(BuiltInType.TimeSlice));
        var timeSlice = (IDynamoTimeSlice)Assert.Single(timeSlices);
        Assert.Equal(timeSliceId, timeSlice.Id);
        Assert.Equal((personId, workItemId), (timeSlice.Assignment.Person.Id, timeSlice.Assignment.WorkItem.Id));
        // Assert.Same shows the intrinsic query hands back the same slice object the entity query
        // gave, not a copy.
        using var timedSlice = await core.QueryIntrinsicValueAsync(new EntityValueScope(BuiltInType.Person, personId), IntrinsicValue.PersonTimedSlice);
        Assert.Same(timeSlice, timedSlice.Value);
        // Both lookups are known to succeed after the transaction, so their null results are
        // suppressed.
        using var name = await core.QueryTraitValueAsync(core.TryGetWorkItem(workItemId)!, core.TryGetTrait(nameTraitId)!);
        Assert.Equal("Write the report", name.Value);
    }

    [Fact]
    public async Task QueriesFollowLaterTransactions()
    {
        await core.ApplyTransactionAsync(StartingWork());
        // Both queries are opened before the second transaction and must update in place.
        using var workItems = await core.QueryEntitiesAsync(new BuiltInEntityScope(BuiltInType.WorkItem));
        using var name = await core.QueryTraitValueAsync(new EntityValueScope(BuiltInType.WorkItem, workItemId), core.TryGetTrait(nameTraitId)!);
        var collectionChanges = new List<NotifyCollectionChangedAction>();
        var valueChanges = new List<string?>();
        workItems.CollectionChanged += (_, e) => collectionChanges.Add(e.Action);
        name.PropertyChanged += (_, e) => valueChanges.Add(e.PropertyName);

        await core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateWorkItems([new WorkItem(Guid.NewGuid(), none)]),
            new UpdateWorkItemTraitValues(workItemId, new Dictionary<Guid, ITraitValueChange> { [nameTraitId] = new StringTraitValueChange(DataType.SingleLineText, "Write the report", "Send the report") }),
        ], "edit", personId));

        // Creating a work item gives exactly one Add, and the name update raises no collection
        // change.
        Assert.Equal([NotifyCollectionChangedAction.Add], collectionChanges);
        Assert.Equal(2, workItems.Count);
        // The name change raises exactly one PropertyChanged, for Value.
        Assert.Equal([nameof(IDynamoValueQuery.Value)], valueChanges);
        Assert.Equal("Send the report", name.Value);
    }

    [Fact]
    public async Task RejectedTransactionChangesNothing()
    {
        DynamoCoreTransactionRejectedEventArgs? rejected = null;
        core.TransactionRejected += (_, e) => rejected = e;
        // Change set 0 creates a person; change set 1 creates a slice on an assignment that never
        // exists.
        var transaction = new DynamoTransaction(
        [
            new CreatePeople([new Person(personId, none)]),
            new CreateTimeSlices([new TimeSlice(timeSliceId, assignmentId, new DateTimeOffsetRange(start, start), none)]),
        ], "orphan slice", personId);

        var exception = await Assert.ThrowsAsync<DynamoTransactionRejectedException>(() => core.ApplyTransactionAsync(transaction));

        // The offending index is zero-based, so 1 names the time slice change set.
        Assert.Equal((DynamoTransactionRejection.AssignmentNotFound, 1), (exception.Rejection, exception.OffendingChangeSetIndex));
        Assert.Equal((DynamoTransactionRejection.AssignmentNotFound, 1), (rejected?.Rejection, rejected?.OffendingChangeSetIndex));
        // The person from the valid change set 0 is not kept: the whole transaction is dropped.
        Assert.Null(core.TryGetPerson(personId));
        using var people = await core.QueryEntitiesAsync(new BuiltInEntityScope(BuiltInType.Person));
        Assert.Empty(people);
    }

    [Fact]
    public async Task RunningTimeSliceEndFollowsTheClock()
    {
        await core.ApplyTransactionAsync(StartingWork());
        using var length = await core.QueryIntrinsicValueAsync(new EntityValueScope(BuiltInType.TimeSlice, timeSliceId), IntrinsicValue.TimeSliceRangeLength);
        // RunContinuationsAsynchronously keeps the test's continuation off the thread that raises
        // the tick.
        var ticked = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        core.TimingSlicesTick += (_, _) => ticked.TrySetResult();

        time.Advance(TimeSpan.FromSeconds(5));
        // Advancing the fake clock should fire the tick; the 60-second real-time cap makes the
        // test fail instead of hanging.
        await ticked.Task.WaitAsync(TimeSpan.FromSeconds(60));

        // Only the end moves with the clock, so a 5-second advance gives a 5-second length.
        Assert.Equal(start.AddSeconds(5), core.TryGetTimeSlice(timeSliceId)!.Range.End);
        Assert.Equal(TimeSpan.FromSeconds(5), length.Value);
    }

    [Fact]
    public async Task StoppingAndDeletingEndTheTiming()
    {
        await core.ApplyTransactionAsync(StartingWork());
        time.Advance(TimeSpan.FromMinutes(1));
        await core.ApplyTransactionAsync(new DynamoTransaction([new StopTiming(personId)], "stop", personId));

        var person = core.TryGetPerson(personId)!;
        Assert.Null(person.TimedSlice);
        // Stopping after one minute fixes the end at that moment and clears the person's timed
        // slice.
        Assert.Equal(new DateTimeOffsetRange(start, start.AddMinutes(1)), core.TryGetTimeSlice(timeSliceId)!.Range);

        // Deleting the work item also removes its assignment and that assignment's time slice.
        await core.ApplyTransactionAsync(new DynamoTransaction([new DeleteEntities([workItemId])], "delete", personId));
        Assert.Null(core.TryGetAssignment(assignmentId));
        Assert.Null(core.TryGetTimeSlice(timeSliceId));
        Assert.Empty(core.GetAssignmentIds(personId, workItemId));
    }

    [Fact]
    public async Task DeletingAListValueClearsTheValuesThatNameIt()
    {
        Guid categoryTraitId = Guid.NewGuid(), clientWorkId = Guid.NewGuid();
        // The acting person id may be null.
        await core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateTraits([new Trait(categoryTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.ListValue, none)]),
            new CreateListValues([new ListValue(clientWorkId, categoryTraitId, none)]),
            new CreateWorkItems([new WorkItem(workItemId, new Dictionary<Guid, ITraitValue> { [categoryTraitId] = new GuidTraitValue(clientWorkId) })]),
        ], "categories", null));
        using var category = await core.QueryTraitValueAsync(core.TryGetWorkItem(workItemId)!, core.TryGetTrait(categoryTraitId)!);
        // A list-value trait reads back as the list value entity, not its Guid.
        Assert.Equal(clientWorkId, ((IDynamoListValue)category.Value).Id);

        await core.ApplyTransactionAsync(new DynamoTransaction([new DeleteEntities([clientWorkId])], "delete", null));

        // Deleting the list value turns the open query's value to null.
        Assert.Null(category.Value);
    }
}
