namespace Tachyon.Services.Folios;

/// <summary>
/// Runs what is posted to it one at a time, in order, on the thread pool: the session's UI context when the host
/// gives none, so its collections and properties change as they would on a UI thread.
/// </summary>
sealed class SerialSynchronizationContext : SynchronizationContext
{
    readonly TaskScheduler scheduler = new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler;

    public override SynchronizationContext CreateCopy() => this;

    public override void Post(SendOrPostCallback d, object? state) =>
        Task.Factory.StartNew(() =>
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                d(state);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler);
}
