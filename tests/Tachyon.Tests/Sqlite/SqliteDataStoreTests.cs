/*
 * Tests the SQLite-backed workspace store by opening a temporary workspace file in its own Autofac
 * lifetime scope and driving either the engine (IDynamoCore) or the store directly. Most tests
 * then call TerminateAsync, dispose the scope and reopen the same path, so each assertion checks
 * what was actually persisted rather than what is held in memory. Every test shares one container,
 * built per test instance, whose TimeProvider is a fake clock that only moves when a test advances
 * it. Every file path handed out is recorded and removed in Dispose.
 */
using Autofac;
using MessagePack;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Time.Testing;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Sqlite;

/// <summary>
/// The SQLite store of a workspace file, with its entity graph, resolved as the program registers
/// them (RegisterWorkspace and RegisterSqliteWorkspace in the workspace's scope), with a fake clock.
/// </summary>
public sealed class SqliteDataStoreTests : IDisposable
{
    /// <summary>
    /// Fixed starting instant for the fake clock, so expected ranges and timing ends are written as
    /// start plus whole minutes.
    /// </summary>
    static readonly DateTimeOffset start = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Empty trait-value map used for entities that carry no traits.
    /// </summary>
    static readonly Dictionary<Guid, ITraitValue> none = [];

    /// <summary>
    /// Fresh ids for each test instance, because xUnit constructs the class anew for every test.
    /// </summary>
    readonly Guid personId = Guid.NewGuid(), workItemId = Guid.NewGuid(), assignmentId = Guid.NewGuid(), timeSliceId = Guid.NewGuid(), nameTraitId = Guid.NewGuid(), noteTraitId = Guid.NewGuid();
    /// <summary>
    /// Every file handed out by NewPath, including copies, so Dispose can delete them.
    /// </summary>
    readonly List<string> paths = [];
    /// <summary>
    /// The clock starts at start and stays there until Advance is called, which keeps time-slice
    /// ranges deterministic.
    /// </summary>
    readonly FakeTimeProvider time = new(start);
    readonly IContainer container;

    public SqliteDataStoreTests()
    {
        var builder = new ContainerBuilder().RegisterTachyonServices();
        // Registered after RegisterTachyonServices, so under Autofac's last-registration-wins
        // default, TimeProvider resolves to the fake clock everywhere.
        builder.RegisterInstance(time).As<TimeProvider>();
        container = builder.Build();
    }

    public void Dispose()
    {
        container.Dispose();
        // Pooled SQLite connections can keep the database files open, so the pools are cleared
        // before the files are deleted.
        SqliteConnection.ClearAllPools();
        // File.Delete does nothing for a path that was never created, so paths whose test failed
        // early are harmless.
        foreach (var path in paths)
            File.Delete(path);
    }

    string NewPath()
    {
        // A random name in the temp folder, so tests never share a file.
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.tachyon");
        paths.Add(path);
        return path;
    }

    async Task<(ILifetimeScope Workspace, IDataStore Store, IDynamoCore Core)> OpenAsync(string path)
    {
        // Each open gets a child scope registering workspace services and the SQLite workspace for
        // this path; the caller owns the scope and must dispose it.
        var workspace = container.BeginLifetimeScope(builder => builder.RegisterWorkspace().RegisterSqliteWorkspace(path));
        var store = workspace.Resolve<IDataStore>();
        // The store is initialized, which creates or loads the file, before the engine is resolved
        // from the same scope.
        await store.InitializeAsync();
        return (workspace, store, workspace.Resolve<IDynamoCore>());
    }

    /// <summary>
    /// A named person and work item, an assignment and a noted time slice, with the person timing it.
    /// </summary>
    DynamoTransaction StartingWork() => new(
    [
        new CreateTraits(
        [
            new Trait(nameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none),
            new Trait(noteTraitId, new BuiltInTraitSubject(BuiltInType.TimeSlice), DataType.MultiLineText, none),
        ]),
        new CreatePeople([new Person(personId, none)]),
        new CreateWorkItems([new WorkItem(workItemId, new Dictionary<Guid, ITraitValue> { [nameTraitId] = new StringTraitValue(DataType.SingleLineText, "Write the report") })]),
        new CreateAssignments([new Assignment(assignmentId, workItemId, personId, none)], []),
        new CreateTimeSlices([new TimeSlice(timeSliceId, assignmentId, new DateTimeOffsetRange(start, start), new Dictionary<Guid, ITraitValue> { [noteTraitId] = new StringTraitValue(DataType.MultiLineText, "Outline") })]),
        new StartTiming(personId, BuiltInType.WorkItem, workItemId, timeSliceId, assignmentId),
    ], "start", personId);

    [Fact]
    public async Task NewWorkspaceFileIsCreatedAndSetUp()
    {
        // Asserts that opening a path with no file behind it creates the file and lets metadata
        // and the active-assignments view round-trip within one session.
        var path = NewPath();
        var (workspace, store, _) = await OpenAsync(path);
        using (workspace)
        {
            var viewId = Guid.NewGuid();
            await store.SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey.PerspectivePersonId, personId);
            await store.CreateActiveAssignmentsViewAsync(viewId, "Active");

            Assert.True(File.Exists(path));
            Assert.Equal(personId, await store.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.PerspectivePersonId));
            var view = await store.GetActiveAssignmentsViewAsync();
            Assert.Equal((viewId, "Active"), (view.Id, view.Name));
        }
    }

    [Fact]
    public async Task EngineTransactionsAreReadBackWhenTheWorkspaceOpensAgain()
    {
        var path = NewPath();
        var (workspace, store, core) = await OpenAsync(path);
        using (workspace)
        {
            // The second transaction renames the work item by giving both the old and the new
            // value of the name trait.
            await core.ApplyTransactionAsync(StartingWork());
            await core.ApplyTransactionAsync(new DynamoTransaction([new UpdateWorkItemTraitValues(workItemId, new Dictionary<Guid, ITraitValueChange> { [nameTraitId] = new StringTraitValueChange(DataType.SingleLineText, "Write the report", "Send the report") })], "rename", personId));
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline
            // inside the tick event handler.
            var ticked = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            core.TimingSlicesTick += (_, _) => ticked.TrySetResult();
            // Moving the fake clock five minutes should raise TimingSlicesTick. The store is
            // expected to record the running slice's end as start plus five minutes.
            time.Advance(TimeSpan.FromMinutes(5));
            // Bounds the wait, so a tick that never fires fails the test instead of hanging it.
            await ticked.Task.WaitAsync(TimeSpan.FromSeconds(60));
            // The store is terminated before the scope is disposed and the path reopened.
            await store.TerminateAsync();
        }

        (workspace, store, core) = await OpenAsync(path);
        using (workspace)
        {
            // After reopening, the engine rebuilds the graph: the slice links back through its
            // assignment to the same person and work item ids.
            var timeSlice = core.TryGetTimeSlice(timeSliceId)!;
            Assert.Equal((assignmentId, personId, workItemId), (timeSlice.Assignment.Id, timeSlice.Assignment.Person.Id, timeSlice.Assignment.WorkItem.Id));
            // Assert.Same requires the person's timed slice to be the very object returned by the
            // id lookup, not a separate copy.
            Assert.Same(timeSlice, core.TryGetPerson(personId)!.TimedSlice);
            // The timing end recorded by the tick is what the store reports for the person at
            // initialization.
            Assert.Equal(start.AddMinutes(5), await store.GetTimingEndAtInitializationAsync(personId));
            // The query results are disposable and are released at the end of the block. The name
            // shows the renamed value, and the note is unchanged.
            using var name = await core.QueryTraitValueAsync(core.TryGetWorkItem(workItemId)!, core.TryGetTrait(nameTraitId)!);
            Assert.Equal("Send the report", name.Value);
            using var note = await core.QueryTraitValueAsync(timeSlice, core.TryGetTrait(noteTraitId)!);
            Assert.Equal("Outline", note.Value);
        }
    }

    [Fact]
    public async Task StoppedTimingAndDeletedEntitiesStayThatWay()
    {
        var path = NewPath();
        var (workspace, store, core) = await OpenAsync(path);
        using (workspace)
        {
            // Timing starts at start, the clock moves one minute and timing is stopped, so the
            // slice should close at start plus one minute.
            await core.ApplyTransactionAsync(StartingWork());
            time.Advance(TimeSpan.FromMinutes(1));
            await core.ApplyTransactionAsync(new DynamoTransaction([new StopTiming(personId)], "stop", personId));
            var otherWorkItemId = Guid.NewGuid();
            // A work item created and deleted within one transaction.
            await core.ApplyTransactionAsync(new DynamoTransaction([new CreateWorkItems([new WorkItem(otherWorkItemId, none)]), new DeleteEntities([otherWorkItemId])], "undo", personId));
            await store.TerminateAsync();
        }

        (workspace, store, core) = await OpenAsync(path);
        using (workspace)
        {
            // After reopening, stopped timing stays stopped: there is no timed slice, the range is
            // closed, and no timing end is reported.
            Assert.Null(core.TryGetPerson(personId)!.TimedSlice);
            Assert.Equal(new DateTimeOffsetRange(start, start.AddMinutes(1)), core.TryGetTimeSlice(timeSliceId)!.Range);
            Assert.Null(await store.GetTimingEndAtInitializationAsync(personId));
            // Deleting the work item in this session; the next reopen shows its time slice gone as
            // well, while the person remains.
            await core.ApplyTransactionAsync(new DynamoTransaction([new DeleteEntities([workItemId])], "delete", personId));
            await store.TerminateAsync();
        }

        (workspace, _, core) = await OpenAsync(path);
        using (workspace)
        {
            Assert.Null(core.TryGetWorkItem(workItemId));
            Assert.Null(core.TryGetTimeSlice(timeSliceId));
            Assert.NotNull(core.TryGetPerson(personId));
        }
    }

    [Fact]
    public async Task AssignmentsAndTimeSlicesTheEngineMakesWhenTimingAreWritten()
    {
        var path = NewPath();
        Guid otherWorkItemId = Guid.NewGuid(), otherAssignmentId = Guid.NewGuid(), otherTimeSliceId = Guid.NewGuid();
        var (workspace, store, core) = await OpenAsync(path);
        using (workspace)
        {
            // People and work items are created first; the StartTiming calls below supply ids for
            // an assignment and a slice that do not exist yet.
            await core.ApplyTransactionAsync(new DynamoTransaction([new CreatePeople([new Person(personId, none)]), new CreateWorkItems([new WorkItem(workItemId, none), new WorkItem(otherWorkItemId, none)])], "add", personId));
            await core.ApplyTransactionAsync(new DynamoTransaction([new StartTiming(personId, BuiltInType.WorkItem, workItemId, timeSliceId, assignmentId)], "start", personId));
            // Switching after two minutes should close the first slice at start plus two minutes
            // and open the second.
            time.Advance(TimeSpan.FromMinutes(2));
            await core.ApplyTransactionAsync(new DynamoTransaction([new StartTiming(personId, BuiltInType.WorkItem, otherWorkItemId, otherTimeSliceId, otherAssignmentId)], "switch", personId));
            // ChangeTiming moves the running slice onto the first work item's assignment, while
            // the assignment made for the switch stays attached to the other work item.
            await core.ApplyTransactionAsync(new DynamoTransaction([new ChangeTiming(personId, otherTimeSliceId, workItemId, assignmentId, BuiltInType.WorkItem)], "change", personId));
            await store.TerminateAsync();
        }

        (workspace, _, core) = await OpenAsync(path);
        using (workspace)
        {
            // The first slice keeps its range, the running slice now points at assignmentId, the
            // person is still timing it, and the unused assignment persists.
            Assert.Equal(new DateTimeOffsetRange(start, start.AddMinutes(2)), core.TryGetTimeSlice(timeSliceId)!.Range);
            Assert.Equal(assignmentId, core.TryGetTimeSlice(otherTimeSliceId)!.Assignment.Id);
            Assert.Equal(otherTimeSliceId, core.TryGetPerson(personId)!.TimedSlice!.Id);
            Assert.Equal(otherWorkItemId, core.TryGetAssignment(otherAssignmentId)!.WorkItem.Id);
        }
    }

    [Fact]
    public async Task FailedWriteFaultsTheStore()
    {
        var path = NewPath();
        var (workspace, store, core) = await OpenAsync(path);
        using (workspace)
        {
            // A separate connection to the same file adds a trigger that aborts every insert into
            // People, so the store's next write of a person fails.
            await using (var connection = new SqliteConnection($"Data Source={path}"))
            {
                await connection.OpenAsync();
                using var command = connection.CreateCommand();
                command.CommandText = "CREATE TRIGGER RefusePeople BEFORE INSERT ON People BEGIN SELECT RAISE(ABORT, 'refused'); END;";
                await command.ExecuteNonQueryAsync();
            }
            // Captures the Faulted event's arguments to check the exception it carries.
            DataStoreFaultedEventArgs? faulted = null;
            store.Faulted += (_, e) => faulted = e;

            // The engine transaction surfaces the store's failure as the Entity Framework Core
            // DbUpdateException.
            await Assert.ThrowsAsync<DbUpdateException>(() => core.ApplyTransactionAsync(new DynamoTransaction([new CreatePeople([new Person(personId, none)])], "add", null)));

            // The failure leaves the store flagged as faulted and raises Faulted with the same
            // exception type.
            Assert.True(store.IsFaulted);
            Assert.IsType<DbUpdateException>(faulted?.Exception);
            // Later transactions no longer wait for the store.
            await core.ApplyTransactionAsync(new DynamoTransaction([new CreateWorkItems([new WorkItem(workItemId, none)])], "add", null));
        }
    }

    [Fact]
    public async Task ViewsWithColumnsAndParametersAreWrittenAndReadBack()
    {
        // Round-trips views within one session: a user view, a system view for the same scope, a
        // perspective, and one batch of view changes.
        var (workspace, store, _) = await OpenAsync(NewPath());
        using (workspace)
        {
            Guid viewId = Guid.NewGuid(), columnId = Guid.NewGuid(), parameterId = Guid.NewGuid(), perspectiveId = Guid.NewGuid();
            var scope = new BuiltInEntityScope(BuiltInType.WorkItem);
            await store.CreateUserViewAsync(viewId, scope, "Mine", new FormulaBooleanNode(true), new FormulaBooleanNode(true));
            await store.CreateSystemViewAsync(Guid.NewGuid(), scope, "Work items");
            await store.CreateViewPerspectiveAsync(perspectiveId, viewId, personId);
            // One ViewChanges renames the view, replaces its predicate and adds one parameter and
            // one column, while the dictionary sets the ordering formula for the perspective,
            // keyed by perspective id.
            await store.ApplyViewChangesAsync(
                new ViewChanges(viewId, null, "Due", true, new FormulaBooleanNode(false), false, null,
                    [new ViewParameterDefinition(parameterId, "Since", DataType.DateTime, null)], null, null,
                    [new ViewColumnDefinition(columnId, "Name", new FormulaBooleanNode(true))], null, null, true),
                new Dictionary<Guid, IFormulaNode> { [perspectiveId] = new FormulaBooleanNode(true) });

            // Only the user view is listed; the system view created for the same scope is not.
            Assert.Equal([(viewId, (IEntityScope)scope)], await store.GetUserViewsAsync().ToListAsync());
            var column = Assert.Single(await store.GetViewColumnsAsync(viewId).ToListAsync());
            Assert.Equal((columnId, "Name", true), (column.Id, column.Name, ((FormulaBooleanNode)column.Display).Value));
            var view = await store.GetUserViewAsync(viewId);
            Assert.Equal(("Due", false), (view.Name, ((FormulaBooleanNode)view.Predicate).Value));
            Assert.Equal([(parameterId, "Since", DataType.DateTime, (Guid?)null)], view.Parameters);
            Assert.True(await store.GetViewIsAlertingByDefaultAsync(viewId));
            Assert.IsType<FormulaBooleanNode>((await store.GetViewPerspectiveAsync(viewId, personId)).OrderingFormula);
            // The system view is looked up by its scope rather than by its id.
            Assert.Equal("Work items", (await store.GetSystemViewAsync(scope)).Name);
        }
    }

    [Fact]
    public async Task StatusesTimingFormulasAndActionsAreWrittenAndReadBack()
    {
        var (workspace, store, _) = await OpenAsync(NewPath());
        using (workspace)
        {
            // Each definition kind goes in through its Apply...Changes method, with the created
            // list filled and the other lists left null.
            var status = new StatusDefinition(Guid.NewGuid(), "Overdue", new FormulaBooleanNode(true), null, true);
            var timingFormula = new TimingFormulaDefinition(Guid.NewGuid(), TimingFormulaKind.Readout, "Today", new FormulaBooleanNode(true));
            var action = new ActionDefinition { Id = Guid.NewGuid(), Name = "Close", Scope = new BuiltInEntityScope(BuiltInType.WorkItem), Target = new ActionTarget { Kind = ActionTargetKind.Row }, Writes = [new ActionWrite { TraitId = nameTraitId, Value = new FormulaBooleanNode(true) }] };
            await store.ApplyStatusChangesAsync(new StatusChanges([status], null, null));
            // The dictionary makes this formula the default readout, which is read back as the
            // DefaultTimingReadoutId workspace metadatum.
            await store.ApplyTimingFormulaChangesAsync(new TimingFormulaChanges([timingFormula], null, null, new Dictionary<TimingFormulaKind, Guid> { [TimingFormulaKind.Readout] = timingFormula.Id }));
            await store.ApplyActionChangesAsync(new ActionChanges { CreatedActions = [action] });
            // Updating through a record copy with a new name; reading back must show one action
            // carrying the new name, not two.
            await store.ApplyActionChangesAsync(new ActionChanges { UpdatedActions = [action with { Name = "Close all" }] });

            var gotStatus = Assert.Single(await store.GetStatusesAsync().ToListAsync());
            Assert.Equal((status.Id, "Overdue", (IFormulaNode?)null, true), (gotStatus.Id, gotStatus.Name, gotStatus.Visibility, gotStatus.IsAlertingByDefault));
            var gotTimingFormula = Assert.Single(await store.GetTimingFormulasAsync().ToListAsync());
            Assert.Equal((timingFormula.Id, TimingFormulaKind.Readout, "Today"), (gotTimingFormula.Id, gotTimingFormula.Kind, gotTimingFormula.Name));
            Assert.Equal(timingFormula.Id, await store.TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.DefaultTimingReadoutId));
            var gotAction = Assert.Single(await store.GetActionsAsync().ToListAsync());
            Assert.Equal((action.Id, "Close all", ActionTargetKind.Row, nameTraitId), (gotAction.Id, gotAction.Name, gotAction.Target.Kind, Assert.Single(gotAction.Writes).TraitId));
        }
    }

    [Fact]
    public async Task ActionAndFormulaPatternsAreWrittenAndReadBack()
    {
        var (workspace, store, _) = await OpenAsync(NewPath());
        using (workspace)
        {
            var actionPattern = new ActionPattern { Id = Guid.NewGuid(), Name = "Close", Subjects = [BuiltInType.WorkItem], Writes = [], Holes = [] };
            var formulaPattern = new FormulaPattern { Id = Guid.NewGuid(), Name = "Due", Subjects = [BuiltInType.WorkItem], Root = new FormulaBooleanNode(true), Holes = [] };
            await store.CreateActionPatternAsync(actionPattern);
            await store.CreateFormulaPatternAsync(formulaPattern);
            // Updates go through record copies that keep the ids, so each list must still hold one
            // pattern carrying the new name.
            await store.UpdateActionPatternAsync(actionPattern with { Name = "Close all" });
            await store.UpdateFormulaPatternAsync(formulaPattern with { Name = "Due soon" });

            Assert.Equal("Close all", Assert.Single(await store.GetActionPatternsAsync().ToListAsync()).Name);
            Assert.Equal("Due soon", Assert.Single(await store.GetFormulaPatternsAsync().ToListAsync()).Name);
            // Creating a formula pattern whose id already exists is rejected with
            // InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => store.CreateFormulaPatternAsync(formulaPattern).AsTask());
            // Deleting by id leaves both pattern lists empty.
            await store.DeleteActionPatternAsync(actionPattern.Id);
            await store.DeleteFormulaPatternAsync(formulaPattern.Id);
            Assert.Empty(await store.GetActionPatternsAsync().ToListAsync());
            Assert.Empty(await store.GetFormulaPatternsAsync().ToListAsync());
        }
    }

    [Fact]
    public async Task CopyOfAWorkspaceReadsBackAsTheSameSnapshot()
    {
        var (workspace, store, core) = await OpenAsync(NewPath());
        // Declared outside the scope, so the snapshot written from the first file can be compared
        // after the copy is opened.
        WorkspaceSnapshot written;
        var copyPath = NewPath();
        using (workspace)
        {
            Guid viewId = Guid.NewGuid(), columnId = Guid.NewGuid(), statusId = Guid.NewGuid(), perspectiveId = Guid.NewGuid(), parameterId = Guid.NewGuid();
            // Fills the workspace with entities, metadata, a view with column, parameter and
            // perspective, a status, dashboard tiles, alerting, a switch view, a schedule and
            // preset lineage, so the snapshot covers every kind of data.
            await core.ApplyTransactionAsync(StartingWork());
            await store.SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey.PerspectivePersonId, personId);
            await store.CreateUserViewAsync(viewId, new BuiltInEntityScope(BuiltInType.WorkItem), "Mine", new FormulaBooleanNode(true), new FormulaBooleanNode(true));
            await store.CreateViewColumnAsync(columnId, viewId, "Name", new FormulaBooleanNode(true));
            await store.CreateViewParameterAsync(viewId, parameterId, "Since", DataType.DateTime, null);
            await store.CreateViewPerspectiveAsync(perspectiveId, viewId, personId);
            await store.UpdateViewPerspectiveColumnOrderAsync(perspectiveId, [columnId]);
            await store.SetUserViewParameterValueAsync(viewId, personId, parameterId, new ViewEntryStringValue("today"));
            await store.ApplyStatusChangesAsync(new StatusChanges([new StatusDefinition(statusId, "Overdue", new FormulaBooleanNode(true), null, false)], null, null));
            await store.SetPersonDashboardAsync(personId, [new DashboardStatusTile(Guid.NewGuid(), statusId), new DashboardChartTile(Guid.NewGuid(), viewId, new ChartDefinition { CategoryColumnId = columnId })]);
            await store.SetPersonStatusAlertingAsync(personId, statusId, true);
            await store.SetPersonSwitchViewAsync(personId, viewId);
            await store.SetWorkScheduleAsync(personId, WorkSchedule.Default);
            await store.SetPresetLineageAsync([new PresetAncestor(Guid.NewGuid(), "Basic")]);
            written = await store.ReadSnapshotAsync();
            // The copy stream is disposed when the workspace block ends, before the copy is
            // opened.
            await using var copy = File.Create(copyPath);
            // The folio writer serializes the snapshot, together with the person id, into a new
            // workspace file at copyPath.
            await workspace.Resolve<IFolioWriter>().WriteAsync(written, personId, copy);
        }

        (workspace, store, _) = await OpenAsync(copyPath);
        using (workspace)
        {
            var readBack = await store.ReadSnapshotAsync();
            // Serializing both snapshots with the same MessagePack options and comparing the bytes
            // serves as a deep equality check.
            Assert.Equal(MessagePackSerializer.Serialize(written, KeyedObjectResolver.Options), MessagePackSerializer.Serialize(readBack, KeyedObjectResolver.Options));
            // The single person keeps both dashboard tiles, the status tile and the chart tile.
            Assert.Equal(2, Assert.Single(readBack.People).DashboardTiles.Count);
        }
    }
}
