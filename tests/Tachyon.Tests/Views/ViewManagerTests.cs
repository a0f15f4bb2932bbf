/*
 * Exercises the view manager against a real SQLite workspace file in the temp folder. Each test
 * gets a container whose clock is fixed seven days after the seed anchor, opens a workspace scope
 * on that file and seeds traits, one person, three work items, two assignments and three time
 * slices through IDynamoCore. It then builds a user view with two columns and checks its rows, its
 * pagers, charts and exports, and what survives a close and reopen. The class is its own
 * IFormulaTextNames, so the bracketed names in formula text resolve to this test's trait and
 * parameter ids. OpenAsync and CloseAsync must alternate, because workspace holds the one open
 * scope.
 */
using Autofac;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Time.Testing;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Tests.Views;

/// <summary>
/// Views of a SQLite workspace in a temp folder, through the IViewManager of the workspace's scope (RegisterWorkspace
/// and RegisterSqliteWorkspace): a person, three work items with a name and a team, and time slices on two of them.
/// </summary>
public sealed class ViewManagerTests : IDisposable, IFormulaTextNames
{
    /// <summary>
    /// Every time slice is an offset from this instant, so the hour totals and day buckets asserted
    /// below all follow from it.
    /// </summary>
    static readonly DateTimeOffset monday = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Shared empty trait map for entities created without trait values.
    /// </summary>
    static readonly Dictionary<Guid, ITraitValue> none = [];

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own ids and its own
    /// database file.
    /// </summary>
    readonly Guid personId = Guid.NewGuid(), nameTraitId = Guid.NewGuid(), teamTraitId = Guid.NewGuid(), viewId = Guid.NewGuid(), teamParameterId = Guid.NewGuid(), nameColumnId = Guid.NewGuid(), timeColumnId = Guid.NewGuid();
    readonly Guid report = Guid.NewGuid(), budget = Guid.NewGuid(), cleanup = Guid.NewGuid();
    /// <summary>
    /// Deleted in Dispose after pooled connections are cleared.
    /// </summary>
    readonly string path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.tachyon");
    readonly IContainer container;
    /// <summary>
    /// Null while closed; set by OpenAsync and cleared by CloseAsync.
    /// </summary>
    ILifetimeScope? workspace;

    public ViewManagerTests()
    {
        var builder = new ContainerBuilder().RegisterTachyonServices();
        // Autofac lets the last registration win, so these override any clock that
        // RegisterTachyonServices supplies; UTC keeps day buckets aligned to UTC days.
        builder.RegisterInstance(new FakeTimeProvider(monday.AddDays(7))).As<TimeProvider>();
        builder.RegisterInstance(new ClockOptions { TimeZone = TimeZoneInfo.Utc });
        container = builder.Build();
    }

    /// <summary>
    /// Resolved on every use, so after a reopen it returns the manager of the new scope rather than
    /// a terminated one.
    /// </summary>
    IViewManager Views => workspace!.Resolve<IViewManager>();

    public void Dispose()
    {
        workspace?.Dispose();
        container.Dispose();
        // Releases pooled SQLite connections so none still holds the file when it is deleted.
        SqliteConnection.ClearAllPools();
        File.Delete(path);
    }

    /// <summary>
    /// Supplies the names the parser resolves. Trait lookups give [Name] and [Team] the two trait
    /// ids, a null type yields the Team parameter used by @[Team], and other types get nothing.
    /// </summary>
    public IReadOnlyList<FormulaTextName> GetNames(BuiltInType? builtInType) => builtInType switch
    {
        BuiltInType.Trait => [new() { Id = nameTraitId, Name = "Name" }, new() { Id = teamTraitId, Name = "Team" }],
        null => [new() { Id = teamParameterId, Name = "Team" }],
        _ => []
    };

    async Task OpenAsync()
    {
        // A fresh child scope per open, so a reopen reads the views back from the file instead of
        // from memory.
        workspace = container.BeginLifetimeScope(builder => builder.RegisterWorkspace().RegisterSqliteWorkspace(path));
        // The store is initialized before the view manager's initialization is awaited, so the
        // perspectives exist when the tests query them.
        await workspace.Resolve<IDataStore>().InitializeAsync();
        await Views.Initialization;
    }

    async Task CloseAsync()
    {
        // The view manager terminates before the store it reads from.
        await Views.TerminateAsync();
        await workspace!.Resolve<IDataStore>().TerminateAsync();
        workspace.Dispose();
        workspace = null;
    }

    IFormulaNode Formula(string text, Type? rootType = null)
    {
        // Both traits and the parameter are typed as single-line text in the checking context, so
        // text comparisons such as Equal(TraitValue([Team]), "Red") type-check.
        var parse = workspace!.Resolve<Func<FormulaTextOptions, IFormulaText>>()(new()
        {
            Context = new FormulaCheckingContext(new Dictionary<Guid, DataType> { [teamParameterId] = DataType.SingleLineText }, new Dictionary<Guid, DataType> { [nameTraitId] = DataType.SingleLineText, [teamTraitId] = DataType.SingleLineText }),
            Names = this,
            Parameters = new Dictionary<Guid, DataType> { [teamParameterId] = DataType.SingleLineText },
            RootType = rootType
        }).Parse(text);
        // On failure, the message lists the diagnostic kinds.
        Assert.True(parse.IsValid, string.Join(", ", parse.Diagnostics.Select(diagnostic => diagnostic.Kind)));
        return parse.Formula!;
    }

    /// <summary>
    /// Static, so the parameters shadow the fields of the same name; builds a work item's name and
    /// team values.
    /// </summary>
    static Dictionary<Guid, ITraitValue> Named(Guid nameTraitId, string name, Guid teamTraitId, string team) => new()
    {
        [nameTraitId] = new StringTraitValue(DataType.SingleLineText, name),
        [teamTraitId] = new StringTraitValue(DataType.SingleLineText, team),
    };

    /// <summary>
    /// Opens a new workspace with the graph, and a work item view over it (predicate given as text) with a name
    /// column, a time column and a team parameter.
    /// </summary>
    async Task<IView> CreateViewAsync(string predicate)
    {
        await OpenAsync();
        // Only Report and Budget are assigned, so Cleanup has no time slices and its Time column
        // sums to zero.
        Guid assignment1 = Guid.NewGuid(), assignment2 = Guid.NewGuid();
        // Report gets 1 h on Monday and 2 h on Tuesday, 3 h in all; Budget gets 0.5 h on Tuesday.
        // That makes Monday 1 h, Tuesday 2.5 h and 3.5 h in total.
        await workspace!.Resolve<IDynamoCore>().ApplyTransactionAsync(new(
        [
            new CreateTraits([new Trait(nameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none), new Trait(teamTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none)]),
            new CreatePeople([new Person(personId, none)]),
            new CreateWorkItems([new WorkItem(report, Named(nameTraitId, "Report", teamTraitId, "Red")), new WorkItem(budget, Named(nameTraitId, "Budget", teamTraitId, "Blue")), new WorkItem(cleanup, Named(nameTraitId, "Cleanup", teamTraitId, "Red"))]),
            new CreateAssignments([new Assignment(assignment1, report, personId, none), new Assignment(assignment2, budget, personId, none)], []),
            new CreateTimeSlices(
            [
                new TimeSlice(Guid.NewGuid(), assignment1, new(monday, monday.AddHours(1)), none),
                new TimeSlice(Guid.NewGuid(), assignment1, new(monday.AddDays(1), monday.AddDays(1).AddHours(2)), none),
                new TimeSlice(Guid.NewGuid(), assignment2, new(monday.AddDays(1).AddHours(3), monday.AddDays(1).AddHours(3.5)), none),
            ]),
        ], "create", personId));
        // The only parameter is Team, with no trait id behind it.
        Assert.True(await Views.CreateUserViewAsync(viewId, new BuiltInEntityScope(BuiltInType.WorkItem), "Work", Formula(predicate), Formula("True"), new Dictionary<Guid, (string Name, DataType DataType, Guid? TraitId)> { [teamParameterId] = ("Team", DataType.SingleLineText, null) }));
        Assert.True(await Views.CreateColumnAsync(viewId, nameColumnId, "Name", Formula("TraitValue([Name])")));
        Assert.True(await Views.CreateColumnAsync(viewId, timeColumnId, "Time", Formula("Sum(TimeSlices, {TimeSliceRangeLength})")));
        return Perspective().View;
    }

    /// <summary>
    /// Single fails the test if the seeded person has no perspective or more than one.
    /// </summary>
    IViewPerspective Perspective() =>
        Views.Views.Single(view => view.Id == viewId).ViewPerspectives.Single(perspective => perspective.PerspectivePersonId == personId);

    async Task<IReadOnlyList<IReadOnlyList<object?>>> RowsAsync()
    {
        var perspective = Perspective();
        var snapshot = await perspective.GetSnapshotAsync(await perspective.GetEntityIdsAsync());
        // Converts each value to a plain object so rows compare directly with strings and
        // TimeSpans.
        return [.. snapshot.Rows.Select(row => (IReadOnlyList<object?>)[.. row.Values.Select(value => value.AsObject)])];
    }

    [Fact]
    public async Task UserViewShowsMatchingWorkItemsFollowsTheGraphAndComesBackWhenReopened()
    {
        var view = await CreateViewAsync("""Equal(TraitValue([Team]), "Red")""");
        Assert.Equal(["Name", "Time"], view.Columns.Values.Select(column => column.Name).Order());
        // Red work items are Report (1 h + 2 h) and Cleanup (no slices).
        Assert.Equal([["Report", TimeSpan.FromHours(3)], ["Cleanup", TimeSpan.Zero]], await RowsAsync());

        // The change carries both the old value Blue and the new value Red; once Budget turns Red,
        // all three items match.
        await workspace!.Resolve<IDynamoCore>().ApplyTransactionAsync(new([new UpdateWorkItemTraitValues(budget, new Dictionary<Guid, ITraitValueChange> { [teamTraitId] = new StringTraitValueChange(DataType.SingleLineText, "Blue", "Red") })], "move", personId));
        Assert.Equal(3, (await RowsAsync()).Count);

        await CloseAsync();
        await OpenAsync();
        var reopened = Perspective().View;
        Assert.Equal("Work", reopened.Name);
        Assert.Equal("Team", reopened.Parameters[teamParameterId].Name);
        // After the reopen, the rows come from the file; ordering them makes the check independent
        // of row order.
        Assert.Equal(["Budget", "Cleanup", "Report"], (await RowsAsync()).Select(row => row[0]).Order());
        // Counts views against their distinct names, which fails if reopening produced a second
        // view with the same name.
        Assert.Equal(Views.Views.Count, Views.Views.Select(view => view.Name).Distinct().Count());
    }

    [Fact]
    public async Task TraitsViewOfASubjectHoldsOnlyTheTraitsOfThatSubject()
    {
        await CreateViewAsync("True");
        var personTraitId = Guid.NewGuid();
        await workspace!.Resolve<IDynamoCore>().ApplyTransactionAsync(new([new CreateTraits([new Trait(personTraitId, new BuiltInTraitSubject(BuiltInType.Person), DataType.SingleLineText, none)])], "trait", personId));
        // Reopened, the views and their person's perspectives are there once the view manager is initialized.
        await CloseAsync();
        await OpenAsync();
        // Picks the one view whose kind lists the traits of the given built-in subject.
        async Task<IReadOnlyList<Guid>> TraitsOfAsync(BuiltInType builtInType) =>
            await Views.Views.Single(view => view.Kind.Value is TraitSubjectViewKind { TraitSubject: BuiltInTraitSubject subject } && subject.BuiltInType == builtInType).ViewPerspectives.Single(perspective => perspective.PerspectivePersonId == personId).GetEntityIdsAsync();

        // Only the two work item traits belong to the work item subject; the person trait appears
        // only under Person.
        Assert.Equal(new[] { nameTraitId, teamTraitId }.Order(), (await TraitsOfAsync(BuiltInType.WorkItem)).Order());
        Assert.Equal([personTraitId], await TraitsOfAsync(BuiltInType.Person));
    }

    [Fact]
    public async Task ColumnAddedWhileAPerspectiveOpensForANewPersonReachesIt()
    {
        var view = await CreateViewAsync("True");
        // Eight rounds with a growing delay vary the point at which the column lands while the
        // newcomer's perspectives are opening.
        for (var i = 0; i < 8; i++)
        {
            Guid newcomer = Guid.NewGuid(), columnId = Guid.NewGuid();
            await workspace!.Resolve<IDynamoCore>().ApplyTransactionAsync(new([new CreatePeople([new Person(newcomer, none)])], "hire", personId));
            // The newcomer's perspectives open in the background; the column comes a little later each time.
            await Task.Delay(i);
            Assert.True(await Views.CreateColumnAsync(viewId, columnId, $"Team {i}", Formula("TraitValue([Team])")));
            var deadline = DateTime.UtcNow.AddSeconds(10);
            // ToArray copies the perspectives, which can change while the loop reads them; polls
            // every 10 ms for up to 10 seconds.
            while (view.ViewPerspectives.ToArray().FirstOrDefault(perspective => perspective.PerspectivePersonId == newcomer)?.OrderedColumns.Any(column => column.Id == columnId) is not true)
            {
                Assert.True(DateTime.UtcNow < deadline, $"column {i} did not reach the newcomer's perspective");
                await Task.Delay(10);
            }
        }
    }

    [Fact]
    public async Task PagerShowsTheSecondPageInTheOrderingsOrder()
    {
        // All three items have a non-empty team, so all three match.
        await CreateViewAsync("""Not(Equal(TraitValue([Team]), ""))""");
        Assert.True(await Views.UpdateViewPerspectiveOrderingAsync(viewId, personId, Formula("TraitValue([Name])"), descending: false));

        using var pager = await Views.OpenPagerAsync(viewId, personId, isFirstColumnOnly: false, new ViewPerspectivePagerPagination(2, 1));
        // In ascending name order the entries are Budget, Cleanup and Report, so the range 2..3
        // holds only Report.
        Assert.Equal(2..3, pager.EntryRange);
        var entry = Assert.Single(pager.Entries);
        Assert.Equal(report, entry.EntityId);
        Assert.Equal("Report", entry.Values[nameColumnId].AsObject);
    }

    [Fact]
    public async Task ParameterValueIsStoredForThePersonAndFilters()
    {
        await CreateViewAsync("Equal(TraitValue([Team]), @[Team])");
        // No team value is set for the person yet, so no item matches the predicate.
        Assert.Empty(await RowsAsync());

        Assert.True(await Views.SetUserViewParameterValueAsync(viewId, personId, teamParameterId, new ViewEntryStringValue("Blue")));
        // With Blue, only Budget matches, with its single 0.5 h slice.
        Assert.Equal([["Budget", TimeSpan.FromHours(0.5)]], await RowsAsync());

        await CloseAsync();
        await OpenAsync();
        // The value is stored for this person and comes back after the reopen.
        Assert.Equal("Blue", Perspective().ParameterValues[teamParameterId].AsObject);
        Assert.Equal([["Budget", TimeSpan.FromHours(0.5)]], await RowsAsync());
    }

    [Fact]
    public async Task ChartSumsTheTimeSlicesOfEachDay()
    {
        await CreateViewAsync("True");
        Guid slicesViewId = Guid.NewGuid(), startColumnId = Guid.NewGuid(), lengthColumnId = Guid.NewGuid();
        Assert.True(await Views.CreateUserViewAsync(slicesViewId, new BuiltInEntityScope(BuiltInType.TimeSlice), "Slices", Formula("True"), Formula("True"), new Dictionary<Guid, (string Name, DataType DataType, Guid? TraitId)>()));
        Assert.True(await Views.CreateColumnAsync(slicesViewId, startColumnId, "Start", Formula("TimeSliceRangeStart")));
        Assert.True(await Views.CreateColumnAsync(slicesViewId, lengthColumnId, "Length", Formula("TimeSliceRangeLength")));

        // Buckets the start column by day and sums the lengths: Monday gives 1 h, Tuesday gives 2
        // h + 0.5 h = 2.5 h.
        using var chart = await Views.OpenChartAsync(slicesViewId, personId, new ChartDefinition { CategoryColumnId = startColumnId, CategoryBucket = ChartDateBucket.Day, Measure = ChartMeasure.Sum, MeasureColumnId = lengthColumnId, Order = ChartOrder.Natural });
        Assert.Equal(ChartInvalidity.None, chart.Data.Invalidity);
        Assert.Equal([monday.Date, monday.Date.AddDays(1)], chart.Data.Categories.Select(category => ((DateTimeOffset)category.Value.AsObject!).Date));
        Assert.Equal([TimeSpan.FromHours(1), TimeSpan.FromHours(2.5)], chart.Data.Cells.Select(cells => Assert.Single(cells).AsObject));
        Assert.Equal(TimeSpan.FromHours(3.5), chart.Data.GrandTotal.AsObject);
        using var csv = new StringWriter();
        await chart.WriteCsvAsync(csv);
        // The Tuesday row shows its bucket start and 2:30:00 twice.
        Assert.Contains("2026-01-06 00:00:00,2:30:00,2:30:00", csv.ToString());
    }

    [Fact]
    public async Task XlsxOfAPerspectiveOpensWithItsRows()
    {
        await CreateViewAsync("""Equal(TraitValue([Team]), "Red")""");
        var perspective = Perspective();
        var snapshot = await perspective.GetSnapshotAsync(await perspective.GetEntityIdsAsync());
        using var stream = new MemoryStream();
        // A one-sheet workbook written from a snapshot of the Red rows, with times converted in
        // UTC.
        await ViewXlsx.WriteAsync(stream, new[] { new ViewXlsxSheet("Work", snapshot) }.ToAsyncEnumerable(), TimeZoneInfo.Utc);

        stream.Position = 0;
        using var document = SpreadsheetDocument.Open(stream, false);
        var workbook = document.WorkbookPart!;
        Assert.Equal("Work", workbook.Workbook.Descendants<Sheet>().Single().Name!.Value);
        var strings = workbook.SharedStringTablePart!.SharedStringTable.Elements<SharedStringItem>().Select(item => item.InnerText).ToList();
        // Shared-string cells hold an index into the string table, so it is looked up; other cells
        // keep their raw text.
        var rows = workbook.WorksheetParts.Single().Worksheet.Descendants<Row>().Select(row => row.Elements<Cell>().Select(cell => cell.DataType?.Value == CellValues.SharedString ? strings[int.Parse(cell.CellValue!.Text)] : cell.CellValue!.Text).ToList()).ToList();
        // Durations are written as fractions of a day: 3 h / 24 h = 0.125, and Cleanup's zero time
        // is 0.
        Assert.Equal([["Name", "Time"], ["Report", "0.125"], ["Cleanup", "0"]], rows);
    }

    [Fact]
    public async Task TsvOfTwoEntries()
    {
        await CreateViewAsync("""Not(Equal(TraitValue([Team]), ""))""");
        // The snapshot holds only the two ids passed, in that order.
        var snapshot = await Perspective().GetSnapshotAsync([report, budget]);

        // A header line, then one line per entry, tab-separated with CRLF endings and times in
        // h:mm:ss.
        Assert.Equal("Name\tTime\r\nReport\t3:00:00\r\nBudget\t0:30:00\r\n", ViewTsv.Write(snapshot));
    }

    [Fact]
    public async Task ABuiltInViewCountsItsEntriesBeforeItIsOpened()
    {
        await CreateViewAsync("True");
        await CloseAsync();
        await OpenAsync();

        // Finds the built-in view over work items, as opposed to user views.
        var workItems = Views.Views.Single(view => view.Kind.IsT1 && view.Kind.AsT1.EntityScope is BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem });
        // After the reopen the count is already 3 before anything opens the view.
        Assert.Equal(3, workItems.ViewPerspectives.Single(perspective => perspective.PerspectivePersonId == personId).EntityCount);
    }
}
