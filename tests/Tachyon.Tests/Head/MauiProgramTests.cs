using System.Reflection;
using Autofac;
using Microsoft.AspNetCore.Components;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Tachyon.Client;
using Tachyon.Client.Components.Pages;
using Tachyon.Client.Services;
using Tachyon.Data.Sqlite;
using Tachyon.Services;
using Tachyon.Services.Epiforge;
using Tachyon.Tests.Epiforge;

namespace Tachyon.Tests.Head;

/// <summary>
/// The head's container as <see cref="MauiProgram.CreateMauiApp"/> builds it, on this machine: what MAUI Essentials
/// cannot give here (the app's version, its data folder, preferences) and the Mac Catalyst services are stand-ins.
/// </summary>
public sealed class MauiProgramTests : IDisposable
{
    readonly string appData = Directory.CreateTempSubdirectory().FullName;

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        // The outbox and the usage tracker the head starts may still be writing their files here.
        try { Directory.Delete(appData, recursive: true); } catch (IOException) { }
    }

    [Fact]
    public async Task ContainerResolvesHomeAndAWorkspaceSession()
    {
        await using var app = MauiProgram.CreateMauiApp(builder =>
        {
            builder.RegisterInstance(EpiforgeHost.App);
            builder.RegisterInstance(new EpiforgeOptions { AppDataDirectory = appData, BaseAddress = new("http://127.0.0.1:9/") });
            builder.RegisterType<MemoryPreferences>().As<IAppPreferences>().SingleInstance();
            builder.RegisterInstance(Substitute.For<IAppLifecycleManager>());
            builder.RegisterInstance(Substitute.For<IAlertNotifier>());
            builder.RegisterInstance(Substitute.For<IStartAtLogin>());
            builder.RegisterInstance(Substitute.For<IStopwatch>());
        });
        var container = app.Services.GetRequiredService<ILifetimeScope>();

        // Home takes these through its constructor, and the rest through [Inject].
        Assert.All(typeof(Home).GetConstructors().Single().GetParameters(), parameter => Assert.NotNull(container.Resolve(parameter.ParameterType)));
        Assert.All(typeof(Home).GetProperties(BindingFlags.Instance | BindingFlags.NonPublic).Where(property => property.IsDefined(typeof(InjectAttribute))), property => Assert.NotNull(container.Resolve(property.PropertyType)));
        await using var workspace = container.BeginLifetimeScope(builder => builder.RegisterWorkspace().RegisterSqliteWorkspace(Path.Join(appData, "Workspace.tachyon")));
        Assert.NotNull(workspace.Resolve<IClientSession>());
    }

    sealed class MemoryPreferences : IAppPreferences
    {
        readonly Dictionary<string, object?> values = [];

        public void Clear() => values.Clear();

        public T Get<T>(string key, T defaultValue) => values.TryGetValue(key, out var value) ? (T)value! : defaultValue;

        public void Set<T>(string key, T value) => values[key] = value;
    }
}
