using Autofac;
using MudBlazor;
using System.ComponentModel;

namespace Tachyon.Client.Services;

public interface IBlazorFramework : INotifyPropertyChanged
{
    Breakpoint Breakpoint { get; }

    ILifetimeScope? MainLayoutLifetimeScope { get; set; }

    ViewportSize ViewportSize { get; set; }

    /// <summary>
    /// Whether some work runs through <see cref="ExecuteWithWaitCursorAsync{T}"/>, which the layout shows as a wait cursor.
    /// </summary>
    bool IsWaiting { get; }

    /// <summary>
    /// Runs the work while the wait cursor shows.
    /// </summary>
    Task<T> ExecuteWithWaitCursorAsync<T>(Func<Task<T>> work);
}
