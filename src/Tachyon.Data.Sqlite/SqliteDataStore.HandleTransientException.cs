namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <summary>
    /// Executes <paramref name="operation"/>, retrying on transient SQLite lock conditions up to <see cref="transientRetryAttempts"/> times.
    /// </summary>
    /// <param name="operation"> The store operation to perform. </param>
    /// <returns> A task representing the completion of the operation. </returns>
    private async Task Transient(Func<Task> operation)
    {
        // attempt counts failures; the filter rethrows once attempt reaches
        // transientRetryAttempts, so a lock that lasts is reported to the caller.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                await operation().ConfigureAwait(false);
                return;
            }
            catch (DbUpdateException exception) when (exception.IsTransient(out _, out _) && attempt < transientRetryAttempts)
            {
                await Task.Delay(transientRetryDelayMilliseconds).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Raised when the instance of <see cref="SqliteDataStore"/> has faulted, meaning additional work cannot be done through it.
    /// </summary>
    public event EventHandler<DataStoreFaultedEventArgs>? Faulted;

    /// <summary>
    /// Gets a value indicating whether the <see cref="SqliteDataStore"/> has faulted and can do no further work.
    /// </summary>
    public bool IsFaulted => isFaulted;
}
