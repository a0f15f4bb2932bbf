/*
 * Drives a client session over a temporary SQLite workspace file. Each test resolves the session
 * from a workspace scope on a shared container whose clock is a fake and whose away settings are a
 * substitute. OpenAsync and CloseAsync bracket each use of a file: the session is initialized
 * right after it is resolved, and on close it is terminated before the data store and then the
 * scope, so a reopen reads what was written. WhenAsync waits for values that the session raises
 * through property changes, which may come from other threads.
 */
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using Autofac;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Time.Testing;
using NSubstitute;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Tests.Session;

/// <summary>
/// The client session of a workspace file, resolved from the workspace's scope as the README says
/// (RegisterWorkspace and RegisterSqliteWorkspace), with a fake clock.
/// </summary>
public sealed class ClientSessionTests : IDisposable
{
    /// <summary>
    /// Start of the fake clock; times in the assertions are offsets from it.
    /// </summary>
    static readonly DateTimeOffset start = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
    static readonly Dictionary<Guid, ITraitValue> none = [];

    /// <summary>
    /// Ids fixed for the test instance, so a reopened file can be checked against them.
    /// </summary>
    readonly Guid nameTraitId = Guid.NewGuid(), reportId = Guid.NewGuid(), mailId = Guid.NewGuid();
    /// <summary>
    /// Every path handed out by NewPath, deleted in Dispose.
    /// </summary>
    readonly List<string> paths = [];
    readonly FakeTimeProvider time = new(start);
    /// <summary>
    /// The substitute returns NSubstitute's defaults unless a test sets values, as the
    /// workspace-closed test does.
    /// </summary>
    readonly IAwaySettings awaySettings = Substitute.For<IAwaySettings>();
    readonly IContainer container;

    public ClientSessionTests()
    {
        var builder = new ContainerBuilder().RegisterTachyonServices();
        builder.RegisterInstance(time).As<TimeProvider>();
        builder.RegisterInstance(new ClockOptions { TimeZone = TimeZoneInfo.Utc });
        builder.RegisterInstance(awaySettings).As<IAwaySettings>();
        // One container serves every workspace a test opens, so the fake clock keeps running
        // across a close and a reopen.
        container = builder.Build();
    }

    public void Dispose()
    {
        container.Dispose();
        // Clearing the SQLite connection pools releases pooled connections that could still hold
        // the files the loop below deletes.
        SqliteConnection.ClearAllPools();
        foreach (var path in paths)
            File.Delete(path);
    }

    string NewPath()
    {
        // A new GUID name in the temp folder keeps the files of different tests apart.
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.tachyon");
        paths.Add(path);
        return path;
    }

    async Task<(ILifetimeScope Workspace, IClientSession Session)> OpenAsync(string path)
    {
        // Each file gets its own scope, with the workspace services and a SQLite store on that
        // path.
        var workspace = container.BeginLifetimeScope(builder => builder.RegisterWorkspace().RegisterSqliteWorkspace(path));
        var session = workspace.Resolve<IClientSession>();
        // The session is initialized before any caller can use it.
        await session.InitializeAsync();
        return (workspace, session);
    }

    static async Task CloseAsync(ILifetimeScope workspace, IClientSession session)
    {
        // The session is terminated first, then the data store, and only then is the scope that
        // owns both disposed.
        await session.TerminateAsync();
        await workspace.Resolve<IDataStore>().TerminateAsync();
        workspace.Dispose();
    }

    /// <summary>
    /// A set-up workspace with two named work items and a label and a readout timing formula.
    /// </summary>
    async Task<(ILifetimeScope Workspace, IClientSession Session)> SetUpAsync(string path)
    {
        var (workspace, session) = await OpenAsync(path);
        // A new file is not set up until SetupWorkspaceAsync has named the person.
        Assert.False(await session.IsWorkspaceSetupAsync());
        await session.SetupWorkspaceAsync("Ada");
        var core = workspace.Resolve<IDynamoCore>();
        // The transaction is recorded as by the session's person, which exists only after setup.
        await core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateTraits([new Trait(nameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none)]),
            new CreateWorkItems([new WorkItem(reportId, new Dictionary<Guid, ITraitValue> { [nameTraitId] = new StringTraitValue(DataType.SingleLineText, "Report") }), new WorkItem(mailId, new Dictionary<Guid, ITraitValue> { [nameTraitId] = new StringTraitValue(DataType.SingleLineText, "Mail") })]),
        ], "work", session.PerspectivePersonId));
        var labelId = Guid.NewGuid();
        var readoutId = Guid.NewGuid();
        // No defaults are wired here; the two SetTimingFormulaAsync calls below make both formulas
        // the session's own choice.
        await workspace.Resolve<ITimingFormulaManager>().ApplyTimingFormulaChangesAsync(new TimingFormulaChanges(
        [
            new TimingFormulaDefinition(labelId, TimingFormulaKind.Label, "Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, nameTraitId)])),
            new TimingFormulaDefinition(readoutId, TimingFormulaKind.Readout, "Time", new FormulaFunctionCallNode(FormulaFunction.Sum, [new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice)), new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength))])),
        ], null, null, null));
        await session.SetTimingFormulaAsync(labelId);
        await session.SetTimingFormulaAsync(readoutId);
        return (workspace, session);
    }

    static Task<T> WhenAsync<T>(INotifyPropertyChanged source, string propertyName, Func<T?> read, Func<T?, bool> fits)
    {
        // RunContinuationsAsynchronously keeps the continuation from running inline on the thread
        // that raises PropertyChanged.
        var reached = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A null read or a value that fails the test leaves the task pending, and TrySetResult
        // ignores any match after the first.
        void Check() { if (read() is { } value && fits(value)) reached.TrySetResult(value); }
        source.PropertyChanged += (_, e) => { if (e.PropertyName == propertyName) Check(); };
        // Checking once right away covers a value that already fits before any change is raised.
        Check();
        // If nothing fits within sixty seconds, the returned task fails instead of the test
        // hanging.
        return reached.Task.WaitAsync(TimeSpan.FromSeconds(60));
    }

    [Fact]
    public async Task SetUpTimedWorkspaceOpensAgainWithItsPersonAndTime()
    {
        var path = NewPath();
        var (workspace, session) = await SetUpAsync(path);
        var personId = session.PerspectivePersonId;
        await session.StartTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), reportId);
        Assert.Equal(reportId, session.TimingWorkItemId);
        // The label arrives asynchronously as a string view value, and any string is accepted.
        Assert.Equal("Report", (await WhenAsync(session, nameof(IClientSession.TimingLabel), () => session.TimingLabel as ViewEntryStringValue, _ => true)).Value);
        time.Advance(TimeSpan.FromMinutes(3));
        // The readout follows the fake clock, and the bound of at least three minutes accepts a
        // tick that lands later.
        await WhenAsync(session, nameof(IClientSession.TimingReadout), () => session.TimingReadout as ViewEntryTimeSpanValue, readout => readout!.Value >= TimeSpan.FromMinutes(3));
        // The slice id is read before stopping, because stopping clears it.
        var timeSliceId = session.TimingTimeSliceId!.Value;
        await session.StopTimingAsync();
        Assert.Null(session.TimingTimeSliceId);
        await CloseAsync(workspace, session);

        (workspace, session) = await OpenAsync(path);
        Assert.True(await session.IsWorkspaceSetupAsync());
        Assert.Equal(personId, session.PerspectivePersonId);
        var core = workspace.Resolve<IDynamoCore>();
        // Setup creates the person's name trait, and its id is read back from workspace metadata.
        var personNameTraitId = (await workspace.Resolve<IDataStore>().TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.PersonNameTraitId))!.Value;
        using (var name = await core.QueryTraitValueAsync(core.TryGetPerson(personId)!, core.TryGetTrait(personNameTraitId)!))
            Assert.Equal("Ada", name.Value);
        // The slice was closed at the fake clock's time, three minutes after start, and that end
        // is still there after the reopen.
        Assert.Equal(new DateTimeOffsetRange(start, start.AddMinutes(3)), core.TryGetTimeSlice(timeSliceId)!.Range);
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task SwitchingMovesTheTimingLabelToTheNewWorkItem()
    {
        var (workspace, session) = await SetUpAsync(NewPath());
        await session.StartTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), reportId);
        await WhenAsync(session, nameof(IClientSession.TimingLabel), () => session.TimingLabel as ViewEntryStringValue, label => label!.Value == "Report");
        // ChangeTimingAsync moves timing to Mail without a separate stop, and the work item id
        // changes at once while the label follows later.
        await session.ChangeTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), mailId);
        Assert.Equal(mailId, session.TimingWorkItemId);
        await WhenAsync(session, nameof(IClientSession.TimingLabel), () => session.TimingLabel as ViewEntryStringValue, label => label!.Value == "Mail");
        await CloseAsync(workspace, session);
    }

    /// <summary>
    /// Reads the GeneralTimeTracking preset embedded in the client assembly, and each call opens a
    /// new stream.
    /// </summary>
    static Stream OpenBuiltIn() => typeof(Tachyon.Client.Components.Dialogs.SetupWorkspaceDialog).Assembly.GetManifestResourceStream("Tachyon.Client.Assets.Presets.GeneralTimeTracking.gs5preset")!;

    [Fact]
    public async Task TimingFormulaMadeTheDefaultBecomesTheSessionsChoice()
    {
        // Only setup happens here, with no label or readout chosen for the person yet.
        var (workspace, session) = await OpenAsync(NewPath());
        await session.SetupWorkspaceAsync("Ada");
        var readout = new FormulaFunctionCallNode(FormulaFunction.Sum, [new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice)), new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength))]);
        Guid first = Guid.NewGuid(), second = Guid.NewGuid();
        // A session whose person has chosen no readout follows each new default of the workspace.
        foreach (var readoutId in new[] { first, second })
        {
            await workspace.Resolve<ITimingFormulaManager>().ApplyTimingFormulaChangesAsync(new([new(readoutId, TimingFormulaKind.Readout, "Time", readout)], null, null, new Dictionary<TimingFormulaKind, Guid> { [TimingFormulaKind.Readout] = readoutId }));
            // Each new default must reach the session before the next one is applied.
            await WhenAsync(session, nameof(IClientSession.TimingReadoutFormulaId), () => session.TimingReadoutFormulaId, chosen => chosen == readoutId);
        }
        // One whose person has chosen a readout takes the one made the default in the timing formulas dialog ("Use this one", then OK).
        await session.SetTimingFormulaAsync(first);
        // The editor must finish initializing before formulas are created in it.
        using var editor = await session.StartEditingTimingFormulasAsync();
        await editor.Initialization;
        var made = editor.CreateFormula(TimingFormulaKind.Readout, "Time on item", readout);
        made.MakeDefault();
        // The commit must succeed before the session is expected to switch to the formula made the
        // default.
        Assert.True(await editor.CommitAsync());
        await WhenAsync(session, nameof(IClientSession.TimingReadoutFormulaId), () => session.TimingReadoutFormulaId, chosen => chosen == made.Id);
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task BuiltInPresetNamesWorkItemsAndTimesThem()
    {
        var (workspace, session) = await OpenAsync(NewPath());
        // The preset is checked and then used for setup through two separate streams, one for each
        // read.
        await using (var preset = OpenBuiltIn())
            Assert.Empty(await session.CheckPresetAsync(preset));
        await using (var preset = OpenBuiltIn())
            await session.SetupWorkspaceAsync("Dana", preset);
        // The work item name trait comes from the preset, and its id is read back from workspace
        // metadata.
        var workItemNameTraitId = (await workspace.Resolve<IDataStore>().TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.WorkItemNameTraitId))!.Value;
        var itemId = Guid.NewGuid();
        await workspace.Resolve<IDynamoCore>().ApplyTransactionAsync(new DynamoTransaction([new CreateWorkItems([new WorkItem(itemId, new Dictionary<Guid, ITraitValue> { [workItemNameTraitId] = new StringTraitValue(DataType.SingleLineText, "Write report") })])], "work", session.PerspectivePersonId));
        await session.StartTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), itemId);
        // The label formula set up by the preset reads the name written above.
        await WhenAsync(session, nameof(IClientSession.TimingLabel), () => session.TimingLabel as ViewEntryStringValue, label => label!.Value == "Write report");
        time.Advance(TimeSpan.FromMinutes(2));
        await WhenAsync(session, nameof(IClientSession.TimingReadout), () => session.TimingReadout as ViewEntryTimeSpanValue, readout => readout!.Value >= TimeSpan.FromMinutes(2));
        // Each built-in view that has entries names them in its first column, as the session opens its perspectives.
        var builtIn = await WhenAsync(session.ViewPerspectives, "Count", () => session.ViewPerspectives.Where(perspective => perspective.View.Kind.Value is not UserViewKind).ToList(), perspectives => perspectives!.Count == 12);
        var names = new Dictionary<string, string?>();
        foreach (var perspective in builtIn)
        {
            // Only the first column is paged, starting from the beginning.
            using var pager = await perspective.OpenPagerAsync(isFirstColumnOnly: true, new ViewPerspectivePagerPagination(null, 0));
            // Null and fault values are stored as null so that the NotNull check below catches
            // them, and a later entry of the same view overwrites an earlier one.
            foreach (var value in pager.Entries.Select(entry => entry.Values[perspective.OrderedColumns.First().Id]))
                names[perspective.View.Name] = value is ViewEntryNullValue or ViewEntryFaultValue ? null : value.AsObject!.ToString();
        }
        // Eight of the twelve built-in views are expected to have entries; the other four add no
        // key.
        Assert.Equivalent(new[] { "Person", "WorkItem", "Trait", "Assignment", "TimeSlice", "Person traits", "WorkItem traits", "Trait traits" }, names.Keys);
        Assert.All(names, name => Assert.NotNull(name.Value));
        // The assignment view is expected to name the assignment after its work item, and the work
        // item traits view to show the Name trait.
        Assert.Equal(("Write report", "Name"), (names["Assignment"], names["WorkItem traits"]));
        // A time slice's assignment is shown by the name the assignment view gives it.
        var slices = builtIn.Single(perspective => perspective.View.Name == "TimeSlice");
        // The second column of the time slice view holds the assignment, given as an entity value
        // with a label.
        using (var pager = await session.OpenViewPerspectivePagerForDisplayAsync(slices, new ViewPerspectivePagerPagination(null, 0)))
            Assert.Equal("Write report", Assert.IsType<ViewEntryEntityValue>(Assert.Single(pager.Entries).Values[slices.OrderedColumns[1].Id]).Label);
        // So is a chart's category, and its CSV row.
        using (var chart = await session.OpenChartAsync(slices, new ChartDefinition { CategoryColumnId = slices.OrderedColumns[1].Id }))
        {
            // The single category is labelled by the same assignment name.
            Assert.Equal("Write report", Assert.IsType<ViewEntryEntityValue>(Assert.Single(chart.Data.Categories).Value).Label);
            using var csv = new StringWriter();
            await chart.WriteCsvAsync(csv);
            // The CSV row for that category carries the label too.
            Assert.Contains("Write report,1", csv.ToString());
        }
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task PresetOfAWorkspaceSetsUpAnotherWithItsTraitsAndViews()
    {
        var (workspace, session) = await SetUpAsync(NewPath());
        var viewId = Guid.NewGuid();
        var viewManager = workspace.Resolve<IViewManager>();
        // A user view over work items with one column showing the Name trait, so that the preset
        // has a view to carry.
        Assert.True(await viewManager.CreateUserViewAsync(viewId, new BuiltInEntityScope(BuiltInType.WorkItem), "Items", new FormulaBooleanNode(true), new FormulaBooleanNode(true), new Dictionary<Guid, (string, DataType, Guid?)>()));
        Assert.True(await viewManager.CreateColumnAsync(viewId, Guid.NewGuid(), "Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, nameTraitId)])));
        using var preset = new MemoryStream();
        // The preset is written to memory, and Position is reset before each later read because
        // each one starts where the last stopped.
        await session.CreatePresetAsync(new PresetOptions { Name = "Mine" }, preset);
        preset.Position = 0;
        Assert.Empty(await session.CheckPresetAsync(preset));
        // The preset contents of this workspace are expected to count two traits.
        Assert.Equal(2, (await session.GetPresetContentsAsync()).TraitCount);
        preset.Position = 0;
        // The handoff text is expected to include the view's name in quotes.
        Assert.Contains("\"Items\"", await session.GetAgentSetupHandoffAsync(preset, PresetSource.Author));
        await CloseAsync(workspace, session);

        (workspace, session) = await OpenAsync(NewPath());
        preset.Position = 0;
        // The new workspace set up from the preset is expected to keep the trait and view ids of
        // the one it came from.
        await session.SetupWorkspaceAsync("Grace", preset);
        Assert.NotNull(workspace.Resolve<IDynamoCore>().TryGetTrait(nameTraitId));
        var view = Assert.Single(workspace.Resolve<IViewManager>().Views, view => view.Id == viewId);
        Assert.Equal(("Items", "Name"), (view.Name, Assert.Single(view.Columns.Values).Name));
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task ListTraitsViewsAreNamedAfterItAtOnceAndFollowItsRename()
    {
        var (workspace, session) = await OpenAsync(NewPath());
        await using (var preset = OpenBuiltIn())
            await session.SetupWorkspaceAsync("Dana", preset);
        // The field name trait comes from the built-in preset's conventions.
        var fieldNameTraitId = session.TraitFieldNameTraitId!.Value;
        var core = workspace.Resolve<IDynamoCore>();
        var stageId = Guid.NewGuid();
        async Task ViewsNamedAsync(string name)
        {
            // The manager is resolved from the same workspace scope each time.
            var viewManager = workspace.Resolve<IViewManager>();
            // The manager changes its views on its own threads, so a read that meets a change is tried again.
            string[] Names()
            {
                // Selection views scoped to the trait are listed first and then trait-subject
                // views over it, matching the order of the expected names.
                try { return [.. viewManager.Views.Where(view => view.Kind.Value is SelectionViewKind { EntityScope: TraitEntityScope scope } && scope.TraitId == stageId).Concat(viewManager.Views.Where(view => view.Kind.Value is TraitSubjectViewKind { TraitSubject: TraitTraitSubject subject } && subject.TraitId == stageId)).Select(view => view.Name)]; }
                catch (InvalidOperationException) { return []; }
            }
            string[] named = [name, $"{name} traits"];
            // Polls every 50 ms, at most 600 times or about thirty seconds, and the final assert
            // then reports whatever names are there.
            for (var wait = 0; wait < 600 && !Names().SequenceEqual(named); ++wait)
                await Task.Delay(50);
            Assert.Equal(named, Names());
        }
        // A ListValue trait whose field name is Stage; views named Stage and Stage traits are
        // expected to follow.
        await core.ApplyTransactionAsync(new DynamoTransaction([new CreateTraits([new Trait(stageId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.ListValue, new Dictionary<Guid, ITraitValue> { [fieldNameTraitId] = new StringTraitValue(DataType.SingleLineText, "Stage") })])], "list", session.PerspectivePersonId));
        await ViewsNamedAsync("Stage");
        // The rename gives the old and the new field name as one change.
        await core.ApplyTransactionAsync(new DynamoTransaction([new UpdateTraitTraitValues(stageId, new Dictionary<Guid, ITraitValueChange> { [fieldNameTraitId] = new StringTraitValueChange(DataType.SingleLineText, "Stage", "Phase") })], "rename", session.PerspectivePersonId));
        await ViewsNamedAsync("Phase");
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task PresetViewNamingAMissingTraitIsAFault()
    {
        var (workspace, session) = await OpenAsync(NewPath());
        var missingTraitId = Guid.NewGuid();
        using var preset = new MemoryStream();
        // The preset's only view has a column that reads a trait the preset does not contain.
        await PresetSerializer.WriteAsync(preset, new PresetDocument
        {
            Name = "Broken",
            UserViews = [new PresetUserView { Id = Guid.NewGuid(), Name = "Items", EntityScope = new BuiltInEntityScope(BuiltInType.WorkItem), Columns = [new PresetViewColumn { Id = Guid.NewGuid(), Name = "Due", Display = new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, missingTraitId)]) }] }]
        });
        preset.Position = 0;
        var fault = Assert.Single(await session.CheckPresetAsync(preset));
        // The fault's location is a JSON path to the column's Display formula.
        Assert.Equal("$.UserViews[0].Columns[0].Display", fault.Location);
        Assert.Contains(missingTraitId.ToString(), fault.Problem);
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task Grindstone4DatabaseIsImportedWithItsTime()
    {
        var (workspace, session) = await OpenAsync(NewPath());
        // Separate ids for the user, a colleague, the item, each person's period and the preset's
        // field name trait.
        Guid me = Guid.NewGuid(), colleague = Guid.NewGuid(), item = Guid.NewGuid(), mine = Guid.NewGuid(), theirs = Guid.NewGuid(), fieldNameTraitId = Guid.NewGuid();
        // Two people, one item, an hour of the user's and two hours of the colleague's on it, and
        // an item view beside an enumeration value view.
        var database = new Grindstone4Database
        {
            Attributes = [new Grindstone4Attribute { Id = Guid.NewGuid(), Name = "Client", IsEnumerated = true }], AttributeValues = [], EnumerationValues = [], Interests = [], PeriodsTiming = [], PersonId = me,
            People = [new Grindstone4Person { Id = me, Name = "Ada" }, new Grindstone4Person { Id = colleague, Name = "Grace" }],
            Items = [new Grindstone4Item { Id = item, Name = "Report" }],
            Periods = [new Grindstone4Period { Id = mine, ItemId = item, PersonId = me, Start = start, End = start.AddHours(1) }, new Grindstone4Period { Id = theirs, ItemId = item, PersonId = colleague, Start = start, End = start.AddHours(2) }],
            Views = [new Grindstone4View { Id = Guid.NewGuid(), Name = "Items", Type = Grindstone4ViewType.Item, Filters = [] }, new Grindstone4View { Id = Guid.NewGuid(), Name = "Values", Type = Grindstone4ViewType.EnumerationValue, Filters = [] }]
        };
        using var preset = new MemoryStream();
        // The preset holds only a field name trait and names it in its conventions, so each
        // imported trait can be given a field name.
        await PresetSerializer.WriteAsync(preset, new PresetDocument { Name = "Empty", Traits = [new Trait(fieldNameTraitId, new BuiltInTraitSubject(BuiltInType.Trait), DataType.SingleLineText, none)], Conventions = new() { TraitFieldNameTraitId = fieldNameTraitId } });
        preset.Position = 0;
        var result = await session.SetupWorkspaceAsync(database, preset);
        // The enumeration value view is not carried over and is reported back by name.
        Assert.Equal(["Values"], result.ViewsLeftBehind);
        // The database's PersonId decides the session's person.
        Assert.Equal(me, session.PerspectivePersonId);
        var core = workspace.Resolve<IDynamoCore>();
        // The colleague's period comes in as their own slice, ending two hours after start.
        Assert.Equal((colleague, TimeSpan.FromHours(2)), (core.TryGetTimeSlice(theirs)!.Assignment.Person.Id, core.TryGetTimeSlice(theirs)!.Range.End - start));
        Assert.Equal(item, core.TryGetTimeSlice(mine)!.Assignment.WorkItem.Id);
        // Each trait the import adds has a Field Name: an attribute's is the attribute's own name.
        using (var traits = await core.QueryEntitiesAsync(new BuiltInEntityScope(BuiltInType.Trait)))
            Assert.Equal(["Client", "Client Name", "Name", "Person Name", "Time Slice Notes", "Work Item Notes"], traits.Where(trait => trait.Id != fieldNameTraitId).Select(trait => core.QueryTraitValue(trait, core.TryGetTrait(fieldNameTraitId)!).Value as string).Order(StringComparer.Ordinal));
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task ReopenedWorkspaceOpensASelectionAtOnce()
    {
        var path = NewPath();
        var (workspace, session) = await SetUpAsync(path);
        await CloseAsync(workspace, session);

        (workspace, session) = await OpenAsync(path);
        // A selection pager can be opened straight after a reopen.
        using (var pager = await session.OpenViewPerspectivePagerForSelectionAsync(new BuiltInEntityScope(BuiltInType.WorkItem)))
            Assert.NotNull(pager);
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task SavedCopyOpensWithTheSameData()
    {
        var (workspace, session) = await SetUpAsync(NewPath());
        var personId = session.PerspectivePersonId;
        var copy = NewPath();
        // The copy goes to a new path, which is also deleted in Dispose.
        await using (var destination = File.Create(copy))
            await session.SaveCopyAsFolioAsync(destination);
        await CloseAsync(workspace, session);

        (workspace, session) = await OpenAsync(copy);
        // The copy opens with the same person and work items.
        Assert.Equal(personId, session.PerspectivePersonId);
        Assert.NotNull(workspace.Resolve<IDynamoCore>().TryGetWorkItem(reportId));
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task AwayPeriodIsResolvedOntoAWorkItem()
    {
        var (workspace, session) = await SetUpAsync(NewPath());
        await session.StartTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), reportId);
        // Read before leaving so the slice can be checked once the away time is resolved.
        var reportTimeSliceId = session.TimingTimeSliceId!.Value;
        time.Advance(TimeSpan.FromMinutes(10));
        // The person leaves ten minutes in, as idle.
        await session.LeaveAsync(start.AddMinutes(10), AwayReason.Idle);
        Assert.Equal(start.AddMinutes(10), session.Away.Left);
        time.Advance(TimeSpan.FromMinutes(20));
        // Returning at thirty minutes in makes twenty minutes away.
        await session.ReturnAsync(start.AddMinutes(30));
        // Assign with KeepTiming puts the away time on Mail and keeps timing Report.
        await session.ResolveAwayAsync(new AwayResolution { Outcome = AwayOutcome.Assign, KeepTiming = true, SubjectScope = new BuiltInEntityScope(BuiltInType.WorkItem), SubjectId = mailId });

        var core = workspace.Resolve<IDynamoCore>();
        Assert.Null(session.Away);
        // The report slice is cut where the person left, from start to ten minutes in.
        Assert.Equal(new DateTimeOffsetRange(start, start.AddMinutes(10)), core.TryGetTimeSlice(reportTimeSliceId)!.Range);
        var mail = Assert.Single(core.TryGetPerson(session.PerspectivePersonId)!.Core.QueryEntities(new BuiltInEntityScope(BuiltInType.TimeSlice)).OfType<IDynamoTimeSlice>(), timeSlice => timeSlice.Assignment.WorkItem.Id == mailId);
        // The twenty minutes away become a Mail slice from ten to thirty minutes in.
        Assert.Equal(new DateTimeOffsetRange(start.AddMinutes(10), start.AddMinutes(30)), mail.Range);
        Assert.Equal(reportId, session.TimingWorkItemId);
        await CloseAsync(workspace, session);
    }

    [Fact]
    public async Task TimeTheWorkspaceWasClosedWhileTimingIsAskedAboutOnReturn()
    {
        // Away periods ask after the workspace was closed, count closing as a reason, and must be
        // at least five minutes long.
        awaySettings.AwayAsksAfterWorkspaceClosed.Returns(true);
        awaySettings.AwayReasons.Returns(new HashSet<AwayReason> { AwayReason.WorkspaceClosed });
        awaySettings.AwayMinimumLength.Returns(TimeSpan.FromMinutes(5));
        var path = NewPath();
        var (workspace, session) = await SetUpAsync(path);
        await session.StartTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), reportId);
        // The store takes each tick before this handler does, so the timing's end three minutes in is written.
        var ticked = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Completes once a tick carries a slice ending three minutes after start.
        workspace.Resolve<IDynamoCore>().TimingSlicesTick += (_, e) => { if (e.TimeSlices.Any(timeSlice => timeSlice.Range.End == start.AddMinutes(3))) ticked.TrySetResult(); };
        time.Advance(TimeSpan.FromMinutes(3));
        await ticked.Task.WaitAsync(TimeSpan.FromSeconds(60));
        await CloseAsync(workspace, session);
        // An hour passes while the workspace is closed, well past the five-minute minimum.
        time.Advance(TimeSpan.FromHours(1));

        (workspace, session) = await OpenAsync(path);
        // The away state is checked after the session is started.
        await session.StartSessionAsync();

        // The person left at the last written end, three minutes in, and returned at the reopen:
        // three plus sixty, or 63 minutes after start.
        Assert.Equal(new PersonAway { Left = start.AddMinutes(3), Reason = AwayReason.WorkspaceClosed }, session.Away);
        Assert.Equal(start.AddMinutes(63), session.AwayReturned);
        Assert.True(session.IsAwayReportPending);
        await CloseAsync(workspace, session);
    }
}
