using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using CommunityToolkit.Maui;
#if MACCATALYST
using CoreFoundation;
using Tachyon.Client.Platforms.MacCatalyst;
#endif
using Tachyon.Client.Services;
using Tachyon.Services.Epiforge;
using IAppFileSaver = Tachyon.Client.Services.IAppFileSaver;
using IAppPreferences = Tachyon.Client.Services.IAppPreferences;
using IAppShell = Tachyon.Client.Services.IAppShell;

namespace Tachyon.Client;

/// <summary>
/// The .NET Multi-platform App UI program class.
/// </summary>
public static class MauiProgram
{
    /// <summary>
    /// The app's application data (Library) directory.
    /// </summary>
    public static DirectoryInfo AppDataDirectory => new(FileSystem.AppDataDirectory);

    /// <summary>
    /// The app's cache (temporary/Caches) directory.
    /// </summary>
    public static DirectoryInfo CacheDirectory => new(FileSystem.CacheDirectory);

    /// <summary>
    /// The app's release channel.
    /// </summary>
    public static string Channel { get; } =
#if MACCATALYST
        CFBundle.GetMain().InfoDictionary?["TachyonChannel"]?.ToString() ??
#endif
        "release";

    /// <summary>
    /// The app's services, once <see cref="CreateMauiApp"/> has built them.
    /// </summary>
    public static IServiceProvider? ServiceProvider { get; private set; }

    /// <summary>
    /// Builds the app: its services in an Autofac container (the client's, the MAUI platform's, and on Mac Catalyst the
    /// ones <see cref="AppDelegate"/> made before the container), then starts the services that run for the whole app.
    /// </summary>
    /// <param name="registerPlatformServices">Registrations made after the head's own, for the platform services a
    /// platform without Mac Catalyst or MAUI Essentials lacks.</param>
    public static MauiApp CreateMauiApp(Action<ContainerBuilder>? registerPlatformServices = null)
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>().UseMauiCommunityToolkit();
        builder.Services.AddMauiBlazorWebView();
        builder.ConfigureContainer(new AutofacServiceProviderFactory(), containerBuilder =>
        {
            containerBuilder.RegisterTachyonClient();
            containerBuilder.Register(_ => new AppDescription
            {
                Architecture = EpiforgeApi.WindowsArchitecture(RuntimeInformation.ProcessArchitecture),
                Channel = Channel,
                Language = CultureInfo.CurrentUICulture.Name,
                OsArchitecture = EpiforgeApi.WindowsArchitecture(RuntimeInformation.OSArchitecture),
                OsVersion = Environment.OSVersion.VersionString,
                Platform = DeviceInfo.Platform.ToString().ToLowerInvariant(),
                Version = AppInfo.VersionString,
            }).SingleInstance();
            containerBuilder.Register(_ => new EpiforgeOptions { AppDataDirectory = AppDataDirectory.FullName }).SingleInstance();
            containerBuilder.RegisterType<MauiAppShell>().As<IAppShell>().SingleInstance();
            containerBuilder.RegisterType<MauiAppPreferences>().As<IAppPreferences>().SingleInstance();
            containerBuilder.RegisterType<MauiAppFileSaver>().As<IAppFileSaver>().SingleInstance();
            containerBuilder.RegisterType<MauiAppFilePicker>().As<IAppFilePicker>().SingleInstance();
            containerBuilder.RegisterType<MauiAppClipboard>().As<IAppClipboard>().SingleInstance();
            containerBuilder.RegisterType<MauiAppDispatcher>().As<IAppDispatcher>().SingleInstance();
#if MACCATALYST
            // The delegate made these before the container existed, so they are registered as its instances.
            var appDelegate = (AppDelegate)MauiUIApplicationDelegate.Current;
            containerBuilder.RegisterInstance(appDelegate.AppLifecycleManager).AsSelf().As<IAppLifecycleManager>().As<IMauiAppLifecycleManager>();
            containerBuilder.Register(_ => appDelegate.AppKit!).SingleInstance();
            containerBuilder.Register(_ => appDelegate.AlertNotifier!).As<IAlertNotifier>().SingleInstance();
            containerBuilder.RegisterType<StartAtLogin>().As<IStartAtLogin>().SingleInstance();
            containerBuilder.RegisterType<StopwatchPresence>().SingleInstance();
            containerBuilder.RegisterType<MenuBarStopwatch>().As<IStopwatch>().SingleInstance();
            containerBuilder.RegisterType<AwayDetector>().As<Tachyon.Services.IAwayDetector>().SingleInstance();
#endif
            registerPlatformServices?.Invoke(containerBuilder);
        });
        var app = builder.Build();
        ServiceProvider = app.Services;
        // These run for the whole app: the catcher watches for unhandled exceptions from when it is made, the outbox
        // sends what earlier runs left queued, and the tracker pings once a day. (Away detection starts with each
        // workspace's session.)
        ServiceProvider.GetRequiredService<IGlobalExceptionCatcher>();
        ServiceProvider.GetRequiredService<SupportRequestOutbox>().Start();
        ServiceProvider.GetRequiredService<UsageTracker>().Start();
        return app;
    }
}
