using AngleSharp.Dom;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Bunit;
using MessagePack;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MudBlazor;
using NSubstitute;
using SupportServer;
using Tachyon.BrowserHost;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Client.Components.Layout;
using Tachyon.Client.Components.Pages;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Tests.Client;

/// <summary>The jobs Home's menu and first screen reach (settings, support requests, presets, saving a copy, importing, the views list), through the components
/// as the browser host joins them, on a data folder of their own and with the support stand-in.</summary>
[Collection(nameof(BrowserHostTests))]
public sealed class HomeMenuTests : IAsyncLifetime {
	readonly DirectoryInfo data = Directory.CreateTempSubdirectory();
	WebApplication host = null!;
	StandIn server = null!;

	public async Task InitializeAsync () {
		server = await StandIn.StartAsync();
		host = BrowserHostApp.Build(["--data", data.FullName, "--urls", "http://127.0.0.1:0", "--support", server.BaseAddress.ToString()]);
		await host.StartAsync();
	}

	public async Task DisposeAsync () {
		await host.DisposeAsync();
		await server.DisposeAsync();
		// A workspace's store may still be finishing its last write here.
		try { data.Delete(recursive: true); } catch (IOException) { }
	}

	/// <summary>A start of the program: the host's registration on the data folder, with <paramref name="configure"/>
	/// after it.</summary>
	BunitContext Start (Action<ContainerBuilder>? configure = null) {
		// The workspaces open on a busy machine: every wait allows for that.
		BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(30);
		// Every context is built on the same data folder, so a later context sees what an earlier
		// one wrote, as after a restart.
		var context = new BunitContext();
		context.JSInterop.Mode = JSRuntimeMode.Loose;
		context.Services.AddLogging();
		context.Services.AddSingleton(host.Services.GetRequiredService<IHostApplicationLifetime>());
		context.Services.UseServiceProviderFactory(new AutofacServiceProviderFactory(), container => {
			BrowserHostApp.ConfigureContainer(container, data, server.BaseAddress);
			// configure runs after the host's registrations, and Autofac's last registration wins,
			// so a test can swap in its own picker, saver or away detector.
			configure?.Invoke(container);
		});
		return context;
	}

	static IRenderedComponent<MainLayout> RenderHome (BunitContext context) =>
		context.Render<MainLayout>(parameters => parameters.Add(l => l.Body, builder => { builder.OpenComponent<Home>(0); builder.CloseComponent(); }));

	/// <summary>Makes a new workspace from the workspace list and sets it up for Ada.</summary>
	static void CreateWorkspace (IRenderedComponent<MainLayout> layout, string name) {
		// Stops on the setup dialog's preset step without finishing, so callers can choose a
		// preset or finish with the built-in one.
		layout.WaitForElement("button.new-workspace").Click();
		layout.WaitForElement(".folio-name input").Input(name);
		Click(layout, "button.folio-submit:not([disabled])");
		// The workspace is created before the setup dialog appears, so the person field gets the
		// longer wait.
		layout.WaitForElement(".person-name input", TimeSpan.FromSeconds(30)).Input("Ada Lovelace");
		Click(layout, "button.setup-next");
	}

	/// <summary>Makes a new workspace set up for Ada with the built-in preset, and waits until it is open.</summary>
	static void OpenNewWorkspace (IRenderedComponent<MainLayout> layout, string name) {
		CreateWorkspace(layout, name);
		Click(layout, "button.setup-finish");
		WaitForOpen(layout, name);
	}

	/// <summary>Clicks the element as it is once the dialogs have rendered again (as they do while they load).</summary>
	static void Click (IRenderedComponent<MainLayout> layout, string selector) =>
		layout.WaitForAssertion(() => layout.Find(selector).Click());

	static void WaitForOpen (IRenderedComponent<MainLayout> layout, string name) =>
		layout.WaitForAssertion(() => Assert.Contains($"{name} is open", layout.Find(".workspace-ready").TextContent), TimeSpan.FromSeconds(30));

	static void ChooseFromMenu (IRenderedComponent<MainLayout> layout, string item) {
		// The menu button is found by its accessible label, and the item is clicked once the
		// opened menu has rendered.
		Click(layout, "button[aria-label='Main menu']");
		Click(layout, item);
	}

	/// <summary>Creates "Consulting Preset" from the open workspace, saved for later, with the description when one is given.</summary>
	static void CreatePresetSavedForLater (IRenderedComponent<MainLayout> layout, string? description = null, string name = "Consulting Preset") {
		ChooseFromMenu(layout, ".menu-create-preset");
		layout.WaitForElement(".preset-name input", TimeSpan.FromSeconds(30)).Input(name);
		if (description is not null)
			layout.Find(".preset-description textarea").Change(description);
		// Saving for later is what writes the preset into the My Presets folder that the tests
		// read and the setup dialog offers.
		layout.Find(".preset-saves-for-later input").Change(true);
		layout.WaitForElement("button.preset-create:not([disabled])").Click();
	}

	/// <summary>In the setup dialog, Saved offers "Consulting Preset".</summary>
	static void AssertSavedPresetIsOffered (IRenderedComponent<MainLayout> layout) {
		layout.WaitForElement(".built-in-preset");
		// Preset cards are used by position: the first is the built-in one, the second is Saved,
		// and the third lets the person browse for a file.
		layout.WaitForAssertion(() => layout.FindAll(".preset-card")[1].Click());
		layout.WaitForAssertion(() => Assert.Contains("Consulting Preset", layout.Find(".preset-summary").TextContent));
	}

	[Fact]
	public async Task SettingChangedIsKeptAcrossARestart () {
		await using (var context = Start()) {
			var layout = context.Render<MainLayout>();
			// A new data folder starts with communication off, so turning it on is a real change
			// to persist.
			Assert.False(context.Services.GetRequiredService<ISettings>().IsEpiforgeCommunicationEnabled);
			// The dialog's task is discarded; its closing is checked by waiting for the dialog
			// element to disappear.
			_ = layout.InvokeAsync(() => context.Services.GetRequiredService<IDialogService>().ShowSettingsDialogAsync("Privacy"));
			layout.WaitForElement(".settings-communication input").Change(true);
			layout.Find("button.settings-ok").Click();
			layout.WaitForAssertion(() => Assert.Empty(layout.FindAll(".settings-dialog")));
		}
		// A second context on the same folder rereads the settings, as a restart would.
		await using (var context = Start())
			Assert.True(context.Services.GetRequiredService<ISettings>().IsEpiforgeCommunicationEnabled);
	}

	[Fact]
	public async Task SupportRequestReachesTheStandInAndAnEmptyOneIsRefused () {
		await using var context = Start();
		var layout = context.Render<MainLayout>();
		var settings = context.Services.GetRequiredService<ISettings>();
		// Both settings are set before the dialog is shown, so it opens with communication already
		// allowed.
		settings.IsEpiforgeCommunicationEnabled = true;
		settings.IsFirstRunComplete = true;
		_ = layout.InvokeAsync(() => context.Services.GetRequiredService<IDialogService>().ShowSupportRequestDialogAsync(context.Services.GetRequiredService<IBlazorFramework>(), SupportRequestKind.Question));

		// Send starts disabled with the fields empty, and is enabled once a name and a message are
		// entered.
		Assert.True(layout.WaitForElement("button.support-request-send").HasAttribute("disabled"));
		layout.Find(".support-request-name input").Change("Ada");
		layout.Find(".support-request-message textarea").Input("The readout stops.");
		layout.WaitForElement("button.support-request-send:not([disabled])").Click();

		layout.WaitForAssertion(() => Assert.Single(server.Received.SupportRequests), TimeSpan.FromSeconds(30));
		var received = server.Received.SupportRequests[0];
		Assert.Equal("Ada", (string?)received["name"]);
		Assert.Equal("The readout stops.", (string?)received["message"]);
		// The kind arrives as its enum's integer value.
		Assert.Equal((int)SupportRequestKind.Question, (int?)received["kind"]);
	}

	[Fact]
	public async Task CreatedPresetIsOfferedWhenAWorkspaceIsSetUp () {
		await using var context = Start();
		var layout = RenderHome(context);
		OpenNewWorkspace(layout, "Consulting");

		CreatePresetSavedForLater(layout);
		layout.WaitForAssertion(() => Assert.Empty(layout.FindAll(".create-preset-dialog")), TimeSpan.FromSeconds(30));
		// Saved for later again under its name, the newer preset takes the older one's place.
		CreatePresetSavedForLater(layout, "Newer");
		layout.WaitForAssertion(() => Assert.Empty(layout.FindAll(".create-preset-dialog")), TimeSpan.FromSeconds(30));
		Assert.Equal("Newer", (await PresetFiles.ReadAsync(Assert.Single(new DirectoryInfo(Path.Join(data.FullName, "My Presets")).GetFiles()))).Description);

		// The first menu item returns to the workspace list, where a second workspace is started.
		ChooseFromMenu(layout, ".mud-menu-item");
		CreateWorkspace(layout, "Second");
		AssertSavedPresetIsOffered(layout);
	}

	[Fact]
	public async Task PresetNamedWithASlashIsReplacedInTheSavedFolder () {
		await using var context = Start();
		var layout = RenderHome(context);
		OpenNewWorkspace(layout, "Consulting");

		// The name holds a slash, yet saving twice under it must still leave exactly one file,
		// holding the newer description.
		CreatePresetSavedForLater(layout, name: "Client/Project");
		layout.WaitForAssertion(() => Assert.Empty(layout.FindAll(".create-preset-dialog")), TimeSpan.FromSeconds(30));
		CreatePresetSavedForLater(layout, "Newer", "Client/Project");
		layout.WaitForAssertion(() => Assert.Empty(layout.FindAll(".create-preset-dialog")), TimeSpan.FromSeconds(30));
		Assert.Equal("Newer", (await PresetFiles.ReadAsync(Assert.Single(new DirectoryInfo(Path.Join(data.FullName, "My Presets")).GetFiles()))).Description);
	}

	[Fact]
	public async Task SavedCopyOpensAsAWorkspace () {
		// The saver writes into the workspaces folder, so the saved copy appears in the workspace
		// list.
		await using var context = Start(container => container.RegisterType<WorkspacesFolderSaver>().As<IAppFileSaver>());
		var layout = RenderHome(context);
		OpenNewWorkspace(layout, "Consulting");

		ChooseFromMenu(layout, ".menu-save-copy");
		// The copy's proposed name is the workspace's name followed by " Copy".
		Assert.Equal("Consulting Copy", layout.WaitForElement(".folio-name input").GetAttribute("value"));
		layout.WaitForElement("button.folio-submit:not([disabled])").Click();
		layout.WaitForAssertion(() => Assert.True(File.Exists(Path.Join(data.FullName, "Workspaces", "Consulting Copy.tachyon"))), TimeSpan.FromSeconds(30));

		ChooseFromMenu(layout, ".mud-menu-item");
		layout.WaitForElements(".workspace").First(workspace => workspace.TextContent.Contains("Consulting Copy")).Click();
		WaitForOpen(layout, "Consulting Copy");
		// Opened from the copy, the workspace keeps its person, so no person-name field appears.
		Assert.Empty(layout.FindAll(".person-name"));
	}

	[Fact]
	public async Task ImportedDatabaseOpensAsANewWorkspaceAndAnotherFileIsRefused () {
		Guid ada = Guid.NewGuid(), grace = Guid.NewGuid(), report = Guid.NewGuid(), mail = Guid.NewGuid(), gracesPeriod = Guid.NewGuid();
		var start = new DateTimeOffset(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
		var snapshot = new FileInfo(Path.Join(data.FullName, "Team.gs4"));
		// Serialized with the keyed resolver's options, the snapshot holds two people, two items
		// and three periods; the longest, three hours, belongs to the second person.
		await File.WriteAllBytesAsync(snapshot.FullName, MessagePackSerializer.Serialize(new Grindstone4Database {
			Attributes = [], AttributeValues = [], EnumerationValues = [], Interests = [], PeriodsTiming = [], Views = [], PersonId = ada,
			People = [new Grindstone4Person { Id = ada, Name = "Ada" }, new Grindstone4Person { Id = grace, Name = "Grace" }],
			Items = [new Grindstone4Item { Id = report, Name = "Report" }, new Grindstone4Item { Id = mail, Name = "Mail" }],
			Periods = [new Grindstone4Period { Id = Guid.NewGuid(), ItemId = report, PersonId = ada, Start = start, End = start.AddHours(1) }, new Grindstone4Period { Id = Guid.NewGuid(), ItemId = mail, PersonId = ada, Start = start.AddHours(1), End = start.AddHours(2) }, new Grindstone4Period { Id = gracesPeriod, ItemId = mail, PersonId = grace, Start = start, End = start.AddHours(3) }],
		}, KeyedObjectResolver.Options));
		var notes = new FileInfo(Path.Join(data.FullName, "notes.txt"));
		await File.WriteAllTextAsync(notes.FullName, "not a database");
		var picker = Substitute.For<IAppFilePicker>();
		// NSubstitute hands back the text file on the first pick and the snapshot on the second.
		picker.PickAsync(Arg.Any<string>(), Arg.Any<IReadOnlyList<string>>()).Returns(notes, snapshot);
		await using var context = Start(container => container.RegisterInstance(picker).As<IAppFilePicker>());
		var layout = RenderHome(context);

		layout.WaitForElement("button.import-workspace").Click();
		// The text file is refused before anything is written, so the workspaces folder stays
		// empty.
		Assert.Contains("“notes.txt” is not a Grindstone 4 database", layout.WaitForElement(".error-dialog .error-text").TextContent);
		Assert.Empty(AppDirectories.Workspaces.EnumerateFiles());
		layout.Find(".error-dialog .mud-button-filled").Click();
		Click(layout, "button.import-workspace");
		// The proposed workspace name is the snapshot's file name without its extension.
		Assert.Equal("Team", layout.WaitForElement(".folio-name input").GetAttribute("value"));
		layout.WaitForElement("button.folio-submit:not([disabled])").Click();
		WaitForOpen(layout, "Team");
		var core = context.Services.GetRequiredService<IBlazorFramework>().MainLayoutLifetimeScope!.Resolve<IDynamoCore>();
		// The second person's three-hour period must arrive with its person, item and length
		// intact, so the import is not limited to the perspective person.
		Assert.Equal((grace, mail, TimeSpan.FromHours(3)), (core.TryGetTimeSlice(gracesPeriod)!.Assignment.Person.Id, core.TryGetTimeSlice(gracesPeriod)!.Assignment.WorkItem.Id, core.TryGetTimeSlice(gracesPeriod)!.Range.End - start));
		Assert.NotNull(core.TryGetWorkItem(report));
	}

	[Fact]
	public async Task OpenedWorkspaceIsWatchedForAway () {
		var detector = Substitute.For<IAwayDetector>();
		// Substituting the away detector lets the test raise its Signaled event by hand.
		await using var context = Start(container => container.RegisterInstance(detector).As<IAwayDetector>());
		var layout = RenderHome(context);
		OpenNewWorkspace(layout, "Consulting");

		var left = DateTimeOffset.Now;
		// A locked-screen signal that marks the start of an absence should become the session's
		// Away, with the same time and reason.
		detector.Signaled += Raise.EventWith(new AwayDetectorSignaledEventArgs { At = left, IsBeginning = true, Reason = AwayReason.Locked });
		var session = context.Services.GetRequiredService<IBlazorFramework>().MainLayoutLifetimeScope!.Resolve<IClientSession>();
		layout.WaitForAssertion(() => Assert.Equal(new PersonAway { Left = left, Reason = AwayReason.Locked }, session.Away));
	}

	[Fact]
	public async Task ShownViewStaysHighlightedWhenAViewIsAddedBeforeItAndTheViewNowInItsPlaceOpens () {
		await using var context = Start();
		var layout = RenderHome(context);
		OpenNewWorkspace(layout, "Consulting");
		var session = context.Services.GetRequiredService<IBlazorFramework>().MainLayoutLifetimeScope!.Resolve<IClientSession>();
		// The session lists the views as it reads them: the tree is read once it shows the selection views of the six built-in types.
		var timeSliceViewId = Guid.Empty;
		// The id is taken inside the retried block, so it comes from the same listing that the
		// tree's item count is checked against.
		layout.WaitForAssertion(() => {
			Assert.True(session.ViewPerspectives.Count(perspective => perspective.View.Kind.IsT1) >= 6);
			timeSliceViewId = session.ViewPerspectives.Single(perspective => perspective.View.Name == "TimeSlice").View.Id;
			Assert.Equal(session.ViewPerspectives.Count, layout.FindAll(".views-tree [data-view-id]").Count);
		});
		Click(layout, $"[data-view-id='{timeSliceViewId}'] .mud-treeview-item-content");
		layout.WaitForAssertion(() => Assert.Equal(timeSliceViewId, layout.FindComponent<ViewPerspectiveControl>().Instance.Perspective.View.Id));
		// The time slice view's position in the tree is recorded before another view is added
		// ahead of it.
		var place = layout.FindAll(".views-tree [data-view-id]").Select(item => item.GetAttribute("data-view-id")).ToList().IndexOf(timeSliceViewId.ToString());

		// The work item view is created through the session rather than the UI, and the tree picks
		// it up by itself.
		var editor = await session.StartCreatingViewAsync(new BuiltInEntityScope(BuiltInType.WorkItem));
		editor.Name = "Agenda";
		Assert.True(await editor.CommitAsync());
		layout.WaitForAssertion(() => Assert.Contains("Agenda", layout.Find(".views-tree").TextContent));

		// The highlighted item is still the time slice view, even though its position has shifted.
		Assert.Equal(timeSliceViewId.ToString(), layout.Find(".views-tree [data-view-id]:has(.mud-treeview-item-selected)").GetAttribute("data-view-id"));
		var inItsPlace = layout.FindAll(".views-tree [data-view-id]")[place];
		// Whichever view now sits at the recorded position is opened, and the shown perspective
		// must follow it.
		var opened = Guid.Parse(inItsPlace.GetAttribute("data-view-id")!);
		inItsPlace.QuerySelector(".mud-treeview-item-content")!.Click();
		layout.WaitForAssertion(() => Assert.Equal(opened, layout.FindComponent<ViewPerspectiveControl>().Instance.Perspective.View.Id));
	}

	[Fact]
	public async Task DownloadedPresetSetsUpAWorkspaceFromAFileAndIsSavedForLater () {
		// The saver writes the downloaded preset into the workspaces folder, and the picker later
		// hands the same file back.
		var downloaded = new FileInfo(Path.Join(data.FullName, "Workspaces", "Consulting Preset.gs5preset"));
		await using var context = Start(container => {
			container.RegisterType<WorkspacesFolderSaver>().As<IAppFileSaver>();
			container.RegisterInstance<IAppFilePicker>(new FilePickerOf(downloaded));
		});
		var layout = RenderHome(context);
		OpenNewWorkspace(layout, "Consulting");
		CreatePresetSavedForLater(layout);
		layout.WaitForAssertion(() => Assert.True(File.Exists(downloaded.FullName)), TimeSpan.FromSeconds(30));
		// Elsewhere, where the preset was never saved.
		Directory.Delete(Path.Join(data.FullName, "My Presets"), recursive: true);

		ChooseFromMenu(layout, ".mud-menu-item");
		CreateWorkspace(layout, "Second");
		layout.WaitForElement(".built-in-preset");
		layout.WaitForAssertion(() => layout.FindAll(".preset-card")[2].Click());
		Click(layout, "button:contains('Browse')");
		// The save-for-later box is found by its label text rather than a class.
		layout.WaitForAssertion(() => layout.FindAll("label").Single(label => label.TextContent.Contains("Save this preset for later")).QuerySelector("input")!.Change(true));
		Click(layout, "button.setup-finish");
		WaitForOpen(layout, "Second");

		ChooseFromMenu(layout, ".mud-menu-item");
		CreateWorkspace(layout, "Third");
		// The third setup finding the preset under Saved shows that the browsed file was saved for
		// later.
		AssertSavedPresetIsOffered(layout);
	}

	[Fact]
	public async Task MalformedPresetFileIsRefusedInTheSetupDialog () {
		var malformed = new FileInfo(Path.Join(data.FullName, "Malformed.gs5preset"));
		// The JSON has a number where the name's string belongs.
		await File.WriteAllTextAsync(malformed.FullName, "{\"FormatVersion\": 1, \"Name\": 5}");
		await using var context = Start(container => container.RegisterInstance<IAppFilePicker>(new FilePickerOf(malformed)));
		var layout = RenderHome(context);
		CreateWorkspace(layout, "Consulting");
		layout.WaitForElement(".built-in-preset");
		layout.WaitForAssertion(() => layout.FindAll(".preset-card")[2].Click());
		Click(layout, "button:contains('Browse')");

		layout.WaitForAssertion(() => Assert.Contains("The preset is not valid", layout.Find(".mud-alert").TextContent));
		Click(layout, "button.setup-finish");
		// Finishing with an invalid preset keeps the setup dialog open, and no workspace opens.
		Assert.NotEmpty(layout.FindAll(".setup-workspace-dialog"));
		Assert.Empty(layout.FindAll(".workspace-ready"));
	}

	/// <summary>Hands the person this file whenever they pick one.</summary>
	sealed class FilePickerOf (FileInfo file) : IAppFilePicker {
		/// <summary>
		/// Ignores the title and the extensions, returning the same file on every call.
		/// </summary>
		public Task<FileInfo?> PickAsync (string title, params IReadOnlyList<string> fileExtensions) => Task.FromResult<FileInfo?>(file);
	}

	/// <summary>Saves where the person would choose on the Mac: here, beside the other workspaces.</summary>
	sealed class WorkspacesFolderSaver : IAppFileSaver {
		public async Task<AppFileSaveResult> SaveAsync (string fileName, Stream stream) {
			// File.Create overwrites any file of that name in the workspaces folder.
			await using var file = File.Create(Path.Join(AppDirectories.Workspaces.FullName, fileName));
			await stream.CopyToAsync(file);
			return new AppFileSaveResult();
		}
	}
}
