using Autofac;

namespace Tachyon.Services;

/// <summary>
/// Registration of the services with the Autofac container.
/// </summary>
public static class ContainerConfiguration
{
    /// <summary>Registers the app-wide services (single instances shared by every workspace).</summary>
    public static ContainerBuilder RegisterTachyonServices(this ContainerBuilder builder)
    {
        return builder;
    }

    /// <summary>Registers the services of one open workspace; apply it to the workspace's child lifetime scope.</summary>
    public static ContainerBuilder RegisterWorkspace(this ContainerBuilder builder)
    {
        return builder;
    }
}
