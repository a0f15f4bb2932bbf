using Autofac;
using Microsoft.Extensions.Logging;
using Tachyon.Services.Epiforge;

namespace Tachyon.Services;

/// <summary>
/// Registration of the services with the Autofac container.
/// </summary>
public static class ContainerConfiguration
{
    /// <summary>Registers the app-wide services (single instances shared by every workspace).</summary>
    public static ContainerBuilder RegisterTachyonServices(this ContainerBuilder builder)
    {
        builder.RegisterInstance(TimeProvider.System).As<TimeProvider>();
        builder.Register(_ => new LoggerFactory()).As<ILoggerFactory>().SingleInstance();
        builder.RegisterGeneric(typeof(Logger<>)).As(typeof(ILogger<>)).SingleInstance();
        // Support requests, crash reports and usage pings; the host registers AppDescription, IEpiforgeSettings and
        // EpiforgeOptions (the app data directory, and the API's address where it is not EpiforgeApi.BaseAddress).
        builder.Register(c => new EpiforgeApi(new HttpClient { BaseAddress = c.Resolve<EpiforgeOptions>().BaseAddress ?? EpiforgeApi.BaseAddress }, c.Resolve<AppDescription>().Version, c.Resolve<TimeProvider>())).As<IEpiforgeApi>().SingleInstance();
        builder.Register(c => new CrashRedaction { AppDataDirectory = c.Resolve<EpiforgeOptions>().AppDataDirectory, HomeDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), MachineName = Environment.MachineName, UserName = Environment.UserName }).SingleInstance();
        builder.RegisterType<SupportRequestOutbox>().SingleInstance();
        builder.RegisterType<UsageTracker>().SingleInstance();
        return builder;
    }

    /// <summary>Registers the services of one open workspace; apply it to the workspace's child lifetime scope.</summary>
    public static ContainerBuilder RegisterWorkspace(this ContainerBuilder builder)
    {
        return builder;
    }
}
