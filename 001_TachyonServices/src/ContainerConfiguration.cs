namespace Tachyon.Services;

/// <summary>
/// Registration of the services with the Autofac container.
/// </summary>
public static class ContainerConfiguration
{
}
