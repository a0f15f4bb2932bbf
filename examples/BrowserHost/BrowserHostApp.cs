using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Tachyon.BrowserHost.Components;
using Tachyon.BrowserHost.Platform;
using Tachyon.Client;
using Tachyon.Client.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.BrowserHost;

/// <summary>
/// The browser host: an ASP.NET Core Interactive Server app on loopback that registers the client as the Mac head
/// does (<see cref="ClientContainerConfiguration.RegisterTachyonClient"/>), adds the browser's versions of the platform
/// services, and shows the UI's root component.
/// </summary>
public static class BrowserHostApp
{
    /// <summary>
    /// Builds the host. Its settings (arguments or appsettings): <c>data</c>, the folder the workspaces, preferences and
    /// support request outbox are kept in; <c>support</c>, the address of the support and usage server (the stand-in);
    /// <c>urls</c>, where it listens (http://127.0.0.1:5090 when not given).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ApplicationName = typeof(BrowserHostApp).Assembly.GetName().Name, ContentRootPath = AppContext.BaseDirectory });
        if (builder.Configuration["urls"] is null)
            builder.WebHost.UseUrls("http://127.0.0.1:5090");
        builder.WebHost.UseStaticWebAssets();
        var dataDirectory = new DirectoryInfo(builder.Configuration["data"] ?? AppDirectories.AppData.FullName);
        dataDirectory.Create();
        AppDirectories.AppData = dataDirectory;
        var supportAddress = new Uri(builder.Configuration["support"] ?? "http://127.0.0.1:5080/api/v1/");

        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
        builder.Host.ConfigureContainer<ContainerBuilder>(container => ConfigureContainer(container, dataDirectory, supportAddress));

        var app = builder.Build();
        app.UseAntiforgery();
        app.MapStaticAssets();
        app.MapRazorComponents<App>().AddInteractiveServerRenderMode().AddAdditionalAssemblies(typeof(Tachyon.Client.Components.Routes).Assembly);
        // The upload dialog posts the chosen file here (the circuit's own file streaming does not get its chunks through),
        // and it is kept in the data folder's Uploads folder under its name.
        app.MapPost("/uploads/{name}", async (string name, HttpRequest request) =>
        {
            var file = new FileInfo(Path.Join(Directory.CreateDirectory(Path.Join(AppDirectories.AppData.FullName, "Uploads")).FullName, Path.GetFileName(name)));
            await using (var destination = file.Create())
                await request.Body.CopyToAsync(destination);
            return Results.NoContent();
        }).WithMetadata(new Microsoft.AspNetCore.Mvc.RequestSizeLimitAttribute(512L * 1024 * 1024));
        // What the Mac head starts once its container is built.
        app.Lifetime.ApplicationStarted.Register(() =>
        {
            app.Services.GetRequiredService<IGlobalExceptionCatcher>();
            app.Services.GetRequiredService<SupportRequestOutbox>().Start();
            app.Services.GetRequiredService<UsageTracker>().Start();
        });
        return app;
    }

    /// <summary>
    /// Registers the client (as the Mac head does) and the browser's platform services, with the data folder and the
    /// support server's address.
    /// </summary>
    public static void ConfigureContainer(ContainerBuilder container, DirectoryInfo dataDirectory, Uri supportAddress)
    {
        container.RegisterTachyonClient();
        // The services log through the host's logging.
        container.RegisterType<LoggerFactory>().As<ILoggerFactory>().SingleInstance();
        container.RegisterInstance(new AppDescription
        {
            Architecture = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant(),
            Channel = "browser",
            Language = System.Globalization.CultureInfo.CurrentUICulture.Name is { Length: > 0 } language ? language : "en-US",
            OsArchitecture = System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant(),
            OsVersion = System.Runtime.InteropServices.RuntimeInformation.OSDescription,
            Platform = "linux",
            Version = typeof(ClientContainerConfiguration).Assembly.GetName().Version?.ToString(3) ?? "1.0.0"
        });
        container.RegisterInstance(new EpiforgeOptions { AppDataDirectory = dataDirectory.FullName, BaseAddress = supportAddress });
        container.RegisterInstance(new JsonFilePreferences(new FileInfo(Path.Join(dataDirectory.FullName, "preferences.json")))).As<IAppPreferences>();
        container.RegisterType<BrowserAppLifecycleManager>().As<IAppLifecycleManager>().SingleInstance();
        container.RegisterType<UnsupportedStartAtLogin>().As<IStartAtLogin>().SingleInstance();
        container.RegisterType<BrowserDispatcher>().AsSelf().As<IAppDispatcher>().InstancePerLifetimeScope();
        container.RegisterType<BrowserAppShell>().As<IAppShell>().InstancePerLifetimeScope();
        container.RegisterType<BrowserClipboard>().As<IAppClipboard>().InstancePerLifetimeScope();
        container.RegisterType<BrowserFileSaver>().As<IAppFileSaver>().InstancePerLifetimeScope();
        container.RegisterType<BrowserFilePicker>().As<IAppFilePicker>().InstancePerLifetimeScope();
        container.RegisterType<BrowserAlertNotifier>().As<IAlertNotifier>().InstancePerLifetimeScope();
        container.RegisterType<BrowserStopwatch>().As<IStopwatch>().InstancePerLifetimeScope();
    }
}
