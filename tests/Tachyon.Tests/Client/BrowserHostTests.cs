using Autofac;
using Autofac.Extensions.DependencyInjection;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Tachyon.BrowserHost;
using Tachyon.Client.Components.Layout;
using Tachyon.Client.Components.Pages;

namespace Tachyon.Tests.Client;

/// <summary>The browser host on a data folder of its own: the page it serves, and the first screen as it joins it.</summary>
[Collection(nameof(BrowserHostTests))]
public sealed class BrowserHostTests : IAsyncLifetime {
	readonly DirectoryInfo data = Directory.CreateTempSubdirectory();
	WebApplication host = null!;

	public async Task InitializeAsync () {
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
	public async Task CreatesSetsUpAndReopensAWorkspace () {
		await using var context = new BunitContext();
		context.JSInterop.Mode = JSRuntimeMode.Loose;
		context.Services.AddLogging();
		context.Services.AddSingleton(host.Services.GetRequiredService<IHostApplicationLifetime>());
		context.Services.UseServiceProviderFactory(new AutofacServiceProviderFactory(), container => BrowserHostApp.ConfigureContainer(container, data, new Uri("http://127.0.0.1:9/api/v1/")));
		var layout = context.Render<MainLayout>(parameters => parameters.Add(l => l.Body, builder => { builder.OpenComponent<Home>(0); builder.CloseComponent(); }));

		layout.WaitForElement("button.new-workspace").Click();
		layout.WaitForElement(".folio-name input").Input("Consulting");
		layout.WaitForElement("button.folio-submit:not([disabled])").Click();
		layout.WaitForElement(".person-name input", TimeSpan.FromSeconds(10)).Input("Ada Lovelace");
		layout.Find("button.setup-next").Click();
		// The setup dialog renders again as its presets load: the click is made on the button as it is then.
		layout.WaitForAssertion(() => layout.Find("button.setup-finish").Click());
		layout.WaitForAssertion(() => Assert.Contains("Consulting is open", layout.Find(".workspace-ready").TextContent), TimeSpan.FromSeconds(10));
		Assert.True(File.Exists(Path.Join(data.FullName, "Workspaces", "Consulting.tachyon")));
	}
}
