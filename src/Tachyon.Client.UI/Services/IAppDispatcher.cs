/*
 * Dispatches work, sync or async, optionally with a result; IsDispatchRequired says whether
 * dispatch is needed.
 */
namespace Tachyon.Client.Services;

public interface IAppDispatcher
{
    bool IsDispatchRequired { get; }

    bool Dispatch(Action action);

    Task DispatchAsync(Action action);

    Task DispatchAsync(Func<Task> asyncAction);

    Task<T> DispatchAsync<T>(Func<Task<T>> asyncFunc);
}
