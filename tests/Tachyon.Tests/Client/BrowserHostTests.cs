/*
 * Starts the real browser host on a temporary data folder for each test. The tests check the page
 * it serves over HTTP, how it stores an upload, and how a workspace set up through the components
 * survives a second start. They also check which unobserved task faults raise a crash report. The
 * collection attribute groups these tests with the other host-based tests, so xUnit does not run
 * them in parallel.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.JSInterop;
using Tachyon.BrowserHost;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Client.Components.Layout;
using Tachyon.Client.Components.Pages;

namespace Tachyon.Tests.Client;

/// <summary>The browser host on a data folder of its own: the page it serves, and the first screen as it joins it.</summary>
[Collection(nameof(BrowserHostTests))]
public sealed class BrowserHostTests : IAsyncLifetime {
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own folder, which DisposeAsync
	/// deletes.
	/// </summary>
	readonly DirectoryInfo data = Directory.CreateTempSubdirectory();
	WebApplication host = null!;

	public async Task InitializeAsync () {
		// Port zero lets the OS pick a free port, so the tests read the bound address back from
		// host.Urls.
		host = BrowserHostApp.Build(["--data", data.FullName, "--urls", "http://127.0.0.1:0", "--support", "http://127.0.0.1:9/api/v1/"]);
		await host.StartAsync();
	}

	public async Task DisposeAsync () {
		await host.DisposeAsync();
		data.Delete(recursive: true);
	}

	[Fact]
	public async Task AnswersItsFirstPage () {
		using var client = new HttpClient { BaseAddress = new Uri(host.Urls.First()) };
		var page = await client.GetStringAsync("/");
		Assert.Contains("_framework/blazor.web.js", page);
		Assert.Contains("_content/Tachyon.Client.UI/js/tachyon.js", page);
	}

	[Fact]
	public async Task KeepsAnUploadedFileWhole () {
		using var client = new HttpClient { BaseAddress = new Uri(host.Urls.First()) };
		// The cast to byte wraps the index, so the payload cycles through 0 to 255 (index 256
		// becomes 0), and a dropped or reordered chunk shows in the comparison.
		var bytes = Enumerable.Range(0, 100_000).Select(index => (byte)index).ToArray();
		(await client.PostAsync("/uploads/copy.tachyon", new ByteArrayContent(bytes))).EnsureSuccessStatusCode();
		Assert.Equal(bytes, await File.ReadAllBytesAsync(Path.Join(data.FullName, "Uploads", "copy.tachyon")));
	}

	[Fact]
	public async Task CreatesSetsUpAndReopensAWorkspace () {
		// The first context is disposed before the second starts, so the reopen can only see what
		// the first wrote to the data folder.
		await using (var first = Start()) {
			var layout = RenderHome(first);
			layout.WaitForElement("button.new-workspace").Click();
			layout.WaitForElement(".folio-name input").Input("Consulting");
			layout.WaitForElement("button.folio-submit:not([disabled])").Click();
			layout.WaitForElement(".person-name input").Input("Ada Lovelace");
			layout.Find("button.setup-next").Click();
			layout.WaitForAssertion(() => layout.Find("button.setup-finish").Click());
			layout.WaitForAssertion(() => Assert.Contains("Consulting is open", layout.Find(".workspace-ready").TextContent));
		}
		// Started again, the app lists the workspace and opens it with its person, without setting it up again.
		await using var second = Start();
		var reopened = RenderHome(second);
		reopened.WaitForElement(".workspace-list .workspace").Click();
		reopened.WaitForAssertion(() => Assert.Contains("Consulting is open", reopened.Find(".workspace-ready").TextContent));
		Assert.Empty(reopened.FindAll(".person-name"));
		var workspace = second.Services.GetRequiredService<IBlazorFramework>().MainLayoutLifetimeScope!;
		var session = workspace.Resolve<IClientSession>();
		var core = workspace.Resolve<IDynamoCore>();
		// The person-name trait id comes from workspace metadata; the value is queried for the
		// session's perspective person, to confirm that the name typed at setup was stored.
		var personNameTraitId = (await workspace.Resolve<IDataStore>().TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey.PersonNameTraitId))!.Value;
		using var name = await core.QueryTraitValueAsync(core.TryGetPerson(session.PerspectivePersonId)!, core.TryGetTrait(personNameTraitId)!);
		Assert.Equal("Ada Lovelace", name.Value);
	}

	[Fact]
	public void OffersACrashReportForAnUnobservedFaultButNotForInteropLeftToAGoneTab () {
		var marker = Guid.NewGuid().ToString();
		var reports = new List<string>();
		var catcher = host.Services.GetRequiredService<IGlobalExceptionCatcher>();
		// The handler can run on the finalizer thread, hence the lock around the list.
		catcher.CrashReportRequested += (_, e) => { lock (reports) reports.Add(e.Report.Diagnostics); };
		// A fresh marker in both messages ties the matched reports to this run.
		LeaveUnobserved(new JSDisconnectedException($"gone {marker}"));
		LeaveUnobserved(new InvalidOperationException($"real {marker}"));
		// Collecting and waiting for finalizers makes the dropped tasks' unobserved exceptions
		// surface before the assertions run.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		lock (reports) {
			Assert.Contains(reports, report => report.Contains($"real {marker}"));
			Assert.DoesNotContain(reports, report => report.Contains($"gone {marker}"));
		}
	}

	/// <summary>Faults a task and lets go of it without observing its exception, as a disposed component's interop does.</summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static void LeaveUnobserved (Exception exception) {
		// Kept out of line so the task reference dies with this frame; spinning until it completes
		// ensures the fault exists before the task is let go.
		var task = Task.Run(() => throw exception);
		SpinWait.SpinUntil(() => task.IsCompleted);
	}

	/// <summary>A renderer whose services are the host's, as <see cref="BrowserHostApp.ConfigureContainer"/> registers them.</summary>
	BunitContext Start () {
		// Opening and setting up a workspace writes its file; a loaded machine is given a minute for each step.
		BunitContext.DefaultWaitTimeout = TimeSpan.FromMinutes(1);
		var context = new BunitContext();
		// Loose mode answers unplanned JS interop calls with defaults instead of failing the
		// render.
		context.JSInterop.Mode = JSRuntimeMode.Loose;
		context.Services.AddLogging();
		context.Services.AddSingleton(host.Services.GetRequiredService<IHostApplicationLifetime>());
		// Autofac takes over the provider with the host's own registrations on the same data
		// folder, so both contexts in a test see the same workspaces.
		context.Services.UseServiceProviderFactory(new AutofacServiceProviderFactory(), container => BrowserHostApp.ConfigureContainer(container, data, new Uri("http://127.0.0.1:9/api/v1/")));
		return context;
	}

	static IRenderedComponent<MainLayout> RenderHome (BunitContext context) =>
		context.Render<MainLayout>(parameters => parameters.Add(l => l.Body, builder => { builder.OpenComponent<Home>(0); builder.CloseComponent(); }));
}
