using Autofac;
using Epiforge.Extensions.Components;
using MudBlazor;
using Tachyon.Services;

namespace Tachyon.Client.Services;

public class BlazorFramework : PropertyChangeNotifier, IBlazorFramework
{
    /// <summary>
    /// Only this class can change Breakpoint; other code can only read it.
    /// </summary>
    public Breakpoint Breakpoint { get; private set; }

    /// <summary>
    /// Stays null until assigned, even though the type says non-nullable.
    /// </summary>
    public ILifetimeScope MainLayoutLifetimeScope { get; set; } = null!;

    public ViewportSize ViewportSize { get; set; }
}
