using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Client.Services;
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client;

/// <summary>
/// The one registration of the client that every head calls (the app's CreateMauiApp and the browser host).
/// </summary>
public static class ClientContainerConfiguration
{
    /// <summary>
    /// Registers the services (<see cref="ContainerConfiguration.RegisterTachyonServices"/>), MudBlazor, localization
    /// and the client's own services. The head registers the platform services (<see cref="IAppPreferences"/>,
    /// <see cref="IAppShell"/>, <see cref="IAppFileSaver"/>, <see cref="IAppFilePicker"/>, <see cref="IAppClipboard"/>,
    /// <see cref="IAppDispatcher"/>, <see cref="IAlertNotifier"/>, <see cref="IStartAtLogin"/>,
    /// <see cref="IAppLifecycleManager"/>, <see cref="IStopwatch"/>), <see cref="AppDescription"/> and
    /// <see cref="EpiforgeOptions"/>.
    /// </summary>
    public static ContainerBuilder RegisterTachyonClient(this ContainerBuilder builder)
    {
        builder.RegisterTachyonServices();
        var services = new ServiceCollection();
        services.AddMudServices();
        services.AddLocalization();
        // Dialogs shown with configurations (DialogParameters<T>.FromConfigurations) take their options from them.
        services.AddScoped<IDialogService, ConfiguredDialogService>();
        builder.Populate(services);
        builder.RegisterType<Settings>().As<ISettings>().As<IAwaySettings>().As<IEpiforgeSettings>().SingleInstance();
        builder.RegisterType<BlazorFramework>().As<IBlazorFramework>().InstancePerLifetimeScope();
        builder.RegisterType<SuperSnacks>().As<ISuperSnacks>().SingleInstance();
        builder.RegisterType<GlobalExceptionCatcher>().As<IGlobalExceptionCatcher>().SingleInstance();
        builder.RegisterGeneric(typeof(MarkupLocalizer<>)).As(typeof(IMarkupLocalizer<>)).InstancePerDependency();
        return builder;
    }
}
