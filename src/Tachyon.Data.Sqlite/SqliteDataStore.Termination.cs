using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <summary>
    /// Terminates the <see cref="SqliteDataStore"/>.
    /// </summary>
    /// <returns> A <see cref="ValueTask"/> representing the asynchronous operation. </returns>
    public async ValueTask TerminateAsync()
    {
        // Sets the terminated event for anything that waits on it, then lets the writes already
        // queued finish. No database resource is released here.
        terminatedEvent.Set();
        dynamoCoreAppliedChangesQueue.CompleteAdding();
        await (processing ?? Task.CompletedTask).ConfigureAwait(false);
        System.GC.SuppressFinalize(this);
        logger.LogInformation("Terminated");
    }
}
