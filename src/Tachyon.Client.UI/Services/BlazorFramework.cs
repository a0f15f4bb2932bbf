/*
 * Holds layout state for the Blazor UI and counts overlapping waits, so IsWaiting changes only
 * when the first wait starts or the last one ends.
 */
using Autofac;
using Epiforge.Extensions.Components;
using MudBlazor;
using Tachyon.Services;

namespace Tachyon.Client.Services;

public class BlazorFramework : PropertyChangeNotifier, IBlazorFramework
{
    public Breakpoint Breakpoint { get; private set; }

    public ILifetimeScope MainLayoutLifetimeScope { get; set; } = null!;

    public ViewportSize ViewportSize { get; set; }

    int waitingCount;

    public bool IsWaiting => waitingCount > 0;

    public async Task<T> ExecuteWithWaitCursorAsync<T>(Func<Task<T>> work)
    {
        // With two overlapping calls the count goes 0→1→2→1→0, so IsWaiting is raised only at 0→1
        // and 1→0; the finally block keeps the count right when the work throws.
        if (Interlocked.Increment(ref waitingCount) == 1)
            OnPropertyChanged(nameof(IsWaiting));
        try
        {
            return await work();
        }
        finally
        {
            if (Interlocked.Decrement(ref waitingCount) == 0)
                OnPropertyChanged(nameof(IsWaiting));
        }
    }
}
