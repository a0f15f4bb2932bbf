using MudBlazor;
using Autofac;
using Tachyon.Client.Services;
using Tachyon.Services;

namespace Tachyon.Client;

/// <summary>
/// The .NET Multi-platform App UI application class.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Owns the resolved services; disposing it releases them.
    /// </summary>
    private readonly ILifetimeScope lifetimeScope;

    /// <summary>
    /// The app with the container's lifetime scope, which is disposed as the process exits.
    /// </summary>
    public App(ILifetimeScope lifetimeScope)
    {
        this.lifetimeScope = lifetimeScope;
        AppDomain.CurrentDomain.ProcessExit += (_, _) => this.lifetimeScope.Dispose();
    }

    /// <inheritdoc/>
    protected override Window CreateWindow(IActivationState? activationState)
    {
        Window window = new(new MainPage());
        // The window starts minimized when the app was started at login and the person asked for that.
        if (lifetimeScope.ResolveOptional<IAppLifecycleManager>() is IMauiAppLifecycleManager mauiAppLifecycleManager)
            mauiAppLifecycleManager.WindowFirstShown(window, minimized: lifetimeScope.ResolveOptional<IStartAtLogin>()?.LaunchedAtLogin == true && lifetimeScope.Resolve<ISettings>().StartAtLoginMinimized);
        return window;
    }
}
