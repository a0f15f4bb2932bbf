using Microsoft.AspNetCore.Components;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// Runs work on the dispatcher of the browser tab's circuit (the web view's main thread).
/// </summary>
sealed class BrowserDispatcher : IAppDispatcher
{
    /// <summary>
    /// The circuit's dispatcher, set when the root component is attached.
    /// </summary>
    public Dispatcher? Dispatcher { get; set; }

    public bool IsDispatchRequired => Dispatcher is { } dispatcher && !dispatcher.CheckAccess();

    public bool Dispatch(Action action)
    {
        if (!IsDispatchRequired)
        {
            action();
            return false;
        }
        Dispatcher!.InvokeAsync(action);
        return true;
    }

    public Task DispatchAsync(Action action) => Dispatcher is { } dispatcher ? dispatcher.InvokeAsync(action) : Task.Run(action);

    public Task DispatchAsync(Func<Task> asyncAction) => Dispatcher is { } dispatcher ? dispatcher.InvokeAsync(asyncAction) : asyncAction();

    public Task<T> DispatchAsync<T>(Func<Task<T>> asyncFunc) => Dispatcher is { } dispatcher ? dispatcher.InvokeAsync(asyncFunc) : asyncFunc();
}
