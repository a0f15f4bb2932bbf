namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// A synchronization context that queues asynchronous continuations back to the main thread synchronization context.
/// </summary>
internal sealed class MainThreadSynchronizationContext(SynchronizationContext mainThreadSynchronizationContext, Action<Exception> reportException) : SynchronizationContext
{
    /// <summary>
    /// Continuations are forwarded to this context so they run on the main thread.
    /// </summary>
    private SynchronizationContext mainThreadSynchronizationContext = mainThreadSynchronizationContext;
    /// <summary>
    /// Exceptions thrown by posted callbacks are passed here rather than escaping into the run
    /// loop.
    /// </summary>
    private Action<Exception> reportException = reportException;
}
