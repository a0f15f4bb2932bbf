using IAppDispatcher = Tachyon.Client.Services.IAppDispatcher;

namespace Tachyon.Client;

/// <summary>
/// The MAUI implementation of <see cref="IAppDispatcher"/>: work is dispatched to the application's UI thread.
/// </summary>
internal sealed class MauiAppDispatcher : IAppDispatcher
{
    /// <summary>
    /// Read per call, because the application exists only once the platform has started it.
    /// </summary>
    private static IDispatcher Dispatcher => Microsoft.Maui.Controls.Application.Current!.Dispatcher;

    /// <inheritdoc/>
    public bool IsDispatchRequired => Dispatcher.IsDispatchRequired;

    /// <inheritdoc/>
    public bool Dispatch(Action action) =>
        Dispatcher.Dispatch(action);

    /// <inheritdoc/>
    public Task DispatchAsync(Action action) =>
        Dispatcher.DispatchAsync(action);

    /// <inheritdoc/>
    public Task DispatchAsync(Func<Task> asyncAction) =>
        Dispatcher.DispatchAsync(asyncAction);

    /// <inheritdoc/>
    public Task<T> DispatchAsync<T>(Func<Task<T>> asyncFunc) =>
        Dispatcher.DispatchAsync(asyncFunc);
}
