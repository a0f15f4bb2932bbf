/*
 * Tests the views' components with the browser host's container. Each test builds the host app on
 * a temporary data directory and registers the host's Autofac configuration in the bUnit context.
 * It then opens a SQLite workspace in a child lifetime scope set up for Ada. Helpers seed named
 * work items and a view of them, wait for the session's perspectives, and render the perspective
 * control, dialogs through MudDialogProvider, the formula text editor, and the chart and dashboard
 * controls. Disposal closes the session, data store and scope, then the context and host, and
 * deletes the directory.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Bunit;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.JSInterop;
using MudBlazor;
using Tachyon.BrowserHost;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Tests.Client;

/// <summary>
/// The views' components as the browser host joins them: a workspace of the host's container (its scope as
/// SelectWorkspaceDialog opens it) set up for Ada with named work items, a view of them, and the components shown
/// with the host's services (bUnit stands in for the browser).
/// </summary>
[Collection(nameof(BrowserHostTests))]
public sealed class ViewsUiTests : IAsyncLifetime {
	/// <summary>
	/// Empty trait values for the name trait's own definition.
	/// </summary>
	static readonly Dictionary<Guid, ITraitValue> none = [];

	/// <summary>
	/// One temporary directory per test instance, holding the host's data and the workspace file;
	/// it is deleted on dispose.
	/// </summary>
	readonly DirectoryInfo data = Directory.CreateTempSubdirectory();
	/// <summary>
	/// The name trait's id, fixed per instance so the view's column can refer to it.
	/// </summary>
	readonly Guid nameTraitId = Guid.NewGuid();
	readonly BunitContext context = new();
	/// <summary>
	/// Set in InitializeAsync; the workspace scope and session are replaced when the workspace is
	/// reopened.
	/// </summary>
	WebApplication host = null!;
	ILifetimeScope workspace = null!;
	IClientSession session = null!;

	public async Task InitializeAsync () {
		// Port 0 lets the system pick a free port for the host's URL.
		host = BrowserHostApp.Build(["--data", data.FullName, "--urls", "http://127.0.0.1:0", "--support", "http://127.0.0.1:9/api/v1/"]);
		// Loose mode makes unplanned JS calls return defaults instead of throwing while still
		// recording invocations, which the clipboard and download tests read.
		context.JSInterop.Mode = JSRuntimeMode.Loose;
		context.Services.AddLogging();
		// The host's application lifetime is shared into the bUnit services.
		context.Services.AddSingleton(host.Services.GetRequiredService<IHostApplicationLifetime>());
		// Swaps bUnit's service provider for Autofac with the host's container configuration, so
		// components resolve the host's services.
		context.Services.UseServiceProviderFactory(new AutofacServiceProviderFactory(), container => BrowserHostApp.ConfigureContainer(container, data, new Uri("http://127.0.0.1:9/api/v1/")));
		// MudBlazor selects and menus need a popover provider rendered in the context.
		context.Render<MudPopoverProvider>();
		await OpenWorkspaceAsync(setup: true);
		// The session lists the selection views of the six built-in types once it has read them.
		await WaitForAsync(() => session.ViewPerspectives.Count(perspective => perspective.View.Kind.IsT1) >= 6 ? session : null);
	}

	/// <summary>Opens the workspace's file in a scope of the host's container, as SelectWorkspaceDialog does.</summary>
	async Task OpenWorkspaceAsync (bool setup) {
		// A child scope of the context's container registers the workspace services and the SQLite
		// file Views.tachyon inside the data directory.
		workspace = context.Services.GetRequiredService<ILifetimeScope>().BeginLifetimeScope(builder => builder.RegisterWorkspace().RegisterSqliteWorkspace(Path.Join(data.FullName, "Views.tachyon")));
		session = workspace.Resolve<IClientSession>();
		// Order matters: initialize, set up for Ada only on the first open, then start the
		// session. A reopen skips setup because the file already holds it.
		await session.InitializeAsync();
		if (setup)
			await session.SetupWorkspaceAsync("Ada");
		await session.StartSessionAsync();
	}

	/// <summary>
	/// Shuts down in order: the session first, then the data store, then the scope that owns them.
	/// </summary>
	async Task CloseWorkspaceAsync () {
		await session.TerminateAsync();
		await workspace.Resolve<IDataStore>().TerminateAsync();
		workspace.Dispose();
	}

	public async Task DisposeAsync () {
		await CloseWorkspaceAsync();
		await context.DisposeAsync();
		await host.DisposeAsync();
		// Pooled SQLite connections are released so the database file is no longer held open when
		// the directory is deleted.
		SqliteConnection.ClearAllPools();
		data.Delete(recursive: true);
	}

	/// <summary>Work items named "Item 1", "Item 2", ..., and a view of them showing their name.</summary>
	async Task<IViewPerspective> ViewOfWorkItemsAsync (int count) {
		// One transaction creates the name trait and count work items; for count 3 the names are
		// Item 1, Item 2 and Item 3.
		await workspace.Resolve<IDynamoCore>().ApplyTransactionAsync(new DynamoTransaction(
		[
			new CreateTraits([new Trait(nameTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none)]),
			new CreateWorkItems([.. Enumerable.Range(1, count).Select(number => new WorkItem(Guid.NewGuid(), new Dictionary<Guid, ITraitValue> { [nameTraitId] = new StringTraitValue(DataType.SingleLineText, $"Item {number}") }))]),
		], "work", session.PerspectivePersonId));
		// A view over work items named Items with one column showing the name trait.
		var editor = await session.StartCreatingViewAsync(new BuiltInEntityScope(BuiltInType.WorkItem));
		editor.Name = "Items";
		editor.CreateColumn("Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, nameTraitId)]));
		Assert.True(await editor.CommitAsync());
		// The session may not list the new perspective as soon as the commit returns, so it is
		// polled.
		return await WaitForAsync(() => session.ViewPerspectives.FirstOrDefault(perspective => perspective.View.Name == "Items"));
	}

	/// <summary>
	/// Calls find up to 100 times 50 ms apart, about five seconds, and returns its first non-null
	/// result; throws TimeoutException when none comes.
	/// </summary>
	static async Task<T> WaitForAsync<T> (Func<T?> find) where T : class {
		for (var attempt = 0; attempt < 100; attempt++) {
			// The session changes its collections on its own context; a read that meets a change tries again.
			try {
				if (find() is { } found)
					return found;
			}
			catch (InvalidOperationException) { }
			await Task.Delay(50);
		}
		throw new TimeoutException();
	}

	/// <summary>Clicks the element once it is there, again if a render replaced it meanwhile.</summary>
	static void Click<T> (IRenderedComponent<T> rendered, string selector) where T : IComponent =>
		rendered.WaitForAssertion(() => rendered.Find(selector).Click(), TimeSpan.FromSeconds(10));

	/// <summary>
	/// Renders the control on its own, outside any layout, and waits until a cell carrying an
	/// entity id shows the rows are loaded.
	/// </summary>
	IRenderedComponent<ViewPerspectiveControl> Show (IViewPerspective perspective) {
		var control = context.Render<ViewPerspectiveControl>(parameters => parameters.Add(c => c.ClientSession, session).Add(c => c.Perspective, perspective));
		control.WaitForAssertion(() => Assert.NotEmpty(control.FindAll("td[data-entity-id]")), TimeSpan.FromSeconds(10));
		return control;
	}

	[Fact]
	public async Task ShowsAPerspectivesRowsAndItsSecondPage () {
		// 55 items fill a first page of 50 rows and leave 5 for the second.
		var control = Show(await ViewOfWorkItemsAsync(55));

		Assert.Equal("Name", control.Find("th.column-header").TextContent.Trim());
		Assert.Equal(50, control.FindAll("tbody tr.entry").Count);
		Click(control, "button[aria-label='Next page']");
		control.WaitForAssertion(() => Assert.Equal(5, control.FindAll("tbody tr.entry").Count), TimeSpan.FromSeconds(10));
		// Every cell on the second page holds an item name.
		Assert.All(control.FindAll("tbody td"), cell => Assert.StartsWith("Item ", cell.TextContent.Trim()));
	}

	[Fact]
	public async Task KeepsAViewsRowsShownAfterAColumnIsAddedToIt () {
		// Two items, so two rows; each row should end with two cells once the column is added.
		var perspective = await ViewOfWorkItemsAsync(2);
		var control = Show(perspective);

		// As the Add Column dialog commits it: the commit returns once the perspective has rebuilt its entity query.
		var editor = await session.StartModifyingViewAsync(perspective.View.Id);
		editor.CreateColumn("Again", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, nameTraitId)]));
		Assert.True(await editor.CommitAsync());
		// The pages the rebuild asked for are loaded before the rows are read.
		await control.InvokeAsync(() => { });

		control.WaitForAssertion(() => {
			var rows = control.FindAll("tbody tr.entry");
			Assert.Equal(2, rows.Count);
			Assert.All(rows, row => Assert.Equal(2, row.QuerySelectorAll("td").Length));
		}, TimeSpan.FromSeconds(10));
	}

	[Fact]
	public async Task CopiesTwoEntriesAsTsv () {
		var control = Show(await ViewOfWorkItemsAsync(3));
		// Row texts are captured before selecting, in the order shown.
		var names = control.FindAll("tbody tr.entry").Select(row => row.TextContent.Trim()).ToList();

		// Clicks the first row, then shift-clicks the third.
		Click(control, "tbody tr.entry");
		control.FindAll("tbody tr.entry")[2].Click(new Microsoft.AspNetCore.Components.Web.MouseEventArgs { ShiftKey = true });
		// Copying with headers writes the text through navigator.clipboard.writeText.
		await control.InvokeAsync(() => control.Instance.CopyShortcutAsync(includeHeaders: true));

		// The first argument of the single recorded clipboard call is the TSV text.
		var tsv = (string)context.JSInterop.Invocations["navigator.clipboard.writeText"].Single().Arguments[0]!;
		// Lines are CRLF separated and both sides are sorted, so only the set of lines is checked:
		// the first and third names and the header.
		Assert.Equal(new[] { names[0], names[2], "Name" }.Order(), tsv.Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Order());
	}

	[Fact]
	public async Task CreatesAViewWithAPatternsColumnInTheViewEditorAndListsIt () {
		// Dialogs show only where a MudDialogProvider is rendered; the dialog call runs on its
		// dispatcher, and its task yields the new view's id.
		var dialogs = context.Render<MudDialogProvider>();
		var created = dialogs.InvokeAsync(() => context.Services.GetRequiredService<IDialogService>().ShowCreateViewDialogAsync(context.Services.GetRequiredService<IBlazorFramework>(), session, new BuiltInEntityScope(BuiltInType.Person)));

		dialogs.WaitForElement(".view-editor-dialog .view-name input", TimeSpan.FromSeconds(10)).Input("Team");
		Click(dialogs, ".view-editor-dialog button.add-column");
		// Picks the first pattern offered for the column and accepts it.
		Click(dialogs, ".column-pattern-dialog .pattern");
		Click(dialogs, ".column-pattern-dialog button.pattern-ok:not([disabled])");
		Click(dialogs, ".view-editor-dialog button.view-editor-ok:not([disabled])");

		var viewId = await created;
		var perspective = await WaitForAsync(() => session.ViewPerspectives.FirstOrDefault(perspective => perspective.View.Id == viewId));
		Assert.Equal("Team", perspective.View.Name);
		// The chosen pattern yields a single column named Time.
		Assert.Equal("Time", Assert.Single(perspective.OrderedColumns).Name);
	}

	[Fact]
	public async Task BuildsAColumnsFormulaFromAPatternInTheFormulaBuilder () {
		var dialogs = context.Render<MudDialogProvider>();
		var created = dialogs.InvokeAsync(() => context.Services.GetRequiredService<IDialogService>().ShowCreateViewDialogAsync(context.Services.GetRequiredService<IBlazorFramework>(), session, new BuiltInEntityScope(BuiltInType.WorkItem)));

		dialogs.WaitForElement(".view-editor-dialog .view-name input", TimeSpan.FromSeconds(10)).Input("Work");
		Click(dialogs, ".view-editor-dialog button.add-column");
		Click(dialogs, ".column-pattern-dialog .pattern");
		// Customizing opens the formula builder on the pattern's formula: Sum, with
		// TimeSliceRangeLength as its last leaf.
		Click(dialogs, ".column-pattern-dialog button.pattern-customize:not([disabled])");
		Assert.Equal("Sum", dialogs.WaitForElement(".formula-builder-dialog .formula-function", TimeSpan.FromSeconds(10)).TextContent.Trim());
		Assert.Equal("TimeSliceRangeLength", dialogs.FindAll(".formula-builder-dialog .formula-leaf").Last().TextContent.Trim());
		// Choosing again for the function's slot shows the function's help.
		Click(dialogs, ".formula-builder-dialog .formula-function");
		Assert.StartsWith("Sum(subject, measure", dialogs.WaitForElement(".formula-choice-dialog .formula-help", TimeSpan.FromSeconds(10)).TextContent.Trim());
		// Cancels the choice so the formula stays as built.
		dialogs.FindAll(".formula-choice-dialog button").Single(button => button.TextContent.Trim() == "Cancel").Click();
		Click(dialogs, ".formula-builder-dialog button.formula-ok:not([disabled])");
		Click(dialogs, ".view-editor-dialog button.view-editor-ok:not([disabled])");

		var viewId = await created;
		var perspective = await WaitForAsync(() => session.ViewPerspectives.FirstOrDefault(perspective => perspective.View.Id == viewId));
		// The column's display formula is still a Sum call.
		Assert.Equal(FormulaFunction.Sum, Assert.IsType<FormulaFunctionCallNode>(Assert.Single(perspective.OrderedColumns).Display).FormulaFunction);
	}

	[Fact]
	public void EmptyArgumentsInTheFormulaBuilderAreNamedForTheirOwnParameters () {
		var dialogs = context.Render<MudDialogProvider>();
		// The dialog task is discarded; this test only inspects the builder.
		_ = dialogs.InvokeAsync(() => context.Services.GetRequiredService<IDialogService>().ShowCreateViewDialogAsync(context.Services.GetRequiredService<IBlazorFramework>(), session, new BuiltInEntityScope(BuiltInType.WorkItem)));
		dialogs.WaitForElement(".view-editor-dialog .view-name input", TimeSpan.FromSeconds(10)).Input("Work");
		Click(dialogs, ".view-editor-dialog button.add-column");
		Click(dialogs, ".column-pattern-dialog .pattern");
		Click(dialogs, ".column-pattern-dialog button.pattern-customize:not([disabled])");

		// Sum chosen again for the function's slot empties its arguments, each named for Sum's parameter in its place.
		Click(dialogs, ".formula-builder-dialog .formula-function");
		// Picks Sum from the choices, waiting until the choice list is rendered.
		dialogs.WaitForAssertion(() => dialogs.FindAll(".formula-choice-dialog .formula-choice").First(choice => choice.TextContent.Trim().StartsWith("Sum")).Click(), TimeSpan.FromSeconds(10));
		// The empty arguments read subject and measure, in parameter order.
		dialogs.WaitForAssertion(() => Assert.Equal(["subject", "measure"], dialogs.FindAll(".formula-builder-dialog .formula-empty").Select(empty => empty.TextContent.Trim())), TimeSpan.FromSeconds(10));
	}

	[Fact]
	public async Task ShowsTheDiagnosticOfATypedFormulaWithATypeError () {
		// The predicate of a view being created serves as the formula to type into.
		var editor = await session.StartCreatingViewAsync(new BuiltInEntityScope(BuiltInType.WorkItem));
		using var labels = new FormulaLabels(session, editor);
		await labels.InitializeAsync();
		// Monaco runs through JS interop, so getValue is set up to return the typed text, and
		// createModel and getModel return one in-memory model.
		context.JSInterop.Setup<string>("blazorMonaco.editor.getValue", _ => true).SetResult("Sum(TimeSlices, \"text\")");
		var model = new BlazorMonaco.Editor.TextModel { Id = "formula", Uri = "inmemory://formula.tachyonformula", JsRuntime = context.JSInterop.JSRuntime };
		context.JSInterop.Setup<BlazorMonaco.Editor.TextModel>("blazorMonaco.editor.createModel", _ => true).SetResult(model);
		context.JSInterop.Setup<BlazorMonaco.Editor.TextModel>("blazorMonaco.editor.getModel", _ => true).SetResult(model);
		var text = context.Render<FormulaTextEditor>(parameters => parameters.Add(e => e.Text, editor.Predicate!.StartTyping(labels)).Add(e => e.Labels, labels));

		// Raising the content-changed event makes the editor read the text and show its
		// diagnostic.
		await text.InvokeAsync(() => text.FindComponent<BlazorMonaco.Editor.StandaloneCodeEditor>().Instance.OnDidChangeModelContent.InvokeAsync(new BlazorMonaco.Editor.ModelContentChangedEvent()));

		Assert.Equal("No matching overload: “TimeSlices”", text.Find(".formula-diagnostic").TextContent);
	}

	[Fact]
	public async Task ExportsAWorkbookWithThePerspectivesRows () {
		await ViewOfWorkItemsAsync(2);
		var dialogs = context.Render<MudDialogProvider>();
		// Export dialog with Views as the workbook name; its task yields true on success.
		var exported = dialogs.InvokeAsync(() => context.Services.GetRequiredService<IDialogService>().ShowExportToExcelDialogAsync(context.Services.GetRequiredService<IBlazorFramework>(), session, "Views"));

		Click(dialogs, ".export-to-excel-dialog button.export-ok:not([disabled])");
		Assert.True(await exported);

		// The download call carries the file name and a stream reference whose stream is a
		// MemoryStream.
		var download = context.JSInterop.Invocations["tachyonHost.downloadFileFromStream"].Single();
		Assert.Equal("Views.xlsx", download.Arguments[0]);
		// The bytes are copied into a fresh stream and opened read-only with Open XML.
		using var workbook = SpreadsheetDocument.Open(new MemoryStream(((MemoryStream)((DotNetStreamReference)download.Arguments[1]!).Stream).ToArray()), isEditable: false);
		// The sheet bears the view's name, Items.
		var sheet = workbook.WorkbookPart!.Workbook.Descendants<Sheet>().Single(sheet => sheet.Name == "Items");
		var strings = workbook.WorkbookPart.SharedStringTablePart!.SharedStringTable.Elements<SharedStringItem>().Select(item => item.InnerText).ToList();
		// A shared-string cell holds an index into the shared string table, such as 0 for its
		// first string; other cells give their inner text.
		var cells = ((WorksheetPart)workbook.WorkbookPart.GetPartById(sheet.Id!)).Worksheet.Descendants<Cell>().Select(cell => cell.DataType?.Value == CellValues.SharedString ? strings[int.Parse(cell.CellValue!.Text)] : cell.InnerText).ToList();
		// Only the header and item cells are kept, in sheet order.
		Assert.Equal(["Name", "Item 1", "Item 2"], cells.Where(cell => cell is "Name" || cell.StartsWith("Item ")).ToList());
	}

	[Fact]
	public async Task KeepsAChartPinnedToTheDashboardAfterTheWorkspaceReopens () {
		var perspective = await ViewOfWorkItemsAsync(2);
		var chart = context.Render<ViewPerspectiveChartControl>(parameters => parameters.Add(c => c.ClientSession, session).Add(c => c.Perspective, perspective));
		// Pinning adds a chart tile to the session's dashboard; the chart is disposed once the
		// tile is listed.
		Click(chart, "button.chart-pin:not([disabled])");
		await WaitForAsync(() => session.DashboardTiles.OfType<DashboardChartTile>().FirstOrDefault());
		chart.Dispose();

		// Closing and reopening without setup reads the tile back from the workspace file.
		await CloseWorkspaceAsync();
		await OpenWorkspaceAsync(setup: false);
		var dashboard = context.Render<DashboardControl>(parameters => parameters.Add(c => c.ClientSession, session));

		dashboard.WaitForAssertion(() => Assert.Equal("Items", dashboard.Find(".dashboard-chart-tile .dashboard-tile-name").TextContent.Trim()), TimeSpan.FromSeconds(10));
		// The tile shows the view's name, and the chart is drawn through tachyonCharts.render.
		dashboard.WaitForAssertion(() => Assert.Contains(context.JSInterop.Invocations, invocation => invocation.Identifier == "tachyonCharts.render"), TimeSpan.FromSeconds(10));
	}
}
