using Microsoft.Extensions.Logging;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <summary>
    /// Asynchronously initializes the <see cref="SqliteDataStore"/>.
    /// </summary>
    /// <param name="cancellationToken"> A <see cref="CancellationToken"/> to observe while initializing the <see cref="SqliteDataStore"/>. </param>
    /// <returns> A <see cref="ValueTask"/> representing the asynchronous operation. </returns>
    public async ValueTask InitializeAsync(CancellationToken cancellationToken = default)
    {
        // The lock lets concurrent callers run initialization once; later callers see
        // isInitialized and return.
        using (await initializationLock.LockAsync().ConfigureAwait(false))
        {
            if (isInitialized)
                return;

            await using (var dbContext = await dbContextFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false))
            {
                // Timing ends are read before unused trait values are cleaned up; the change sets
                // go to the core below.
                var (changeSets, timingEnds) = await ReadCoreChangeSetsAsync(dbContext, cancellationToken).ConfigureAwait(false);
                foreach (var (personId, endsAt) in timingEnds)
                    timingEndsAtInitialization[personId] = endsAt;
                await RemoveUnusedTraitValueAsync(dbContext).ConfigureAwait(false);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                await dynamoCore.InitializeAsync(changeSets, cancellationToken).ConfigureAwait(false);
            }
            // The event queue loop is started without being awaited and keeps running after this
            // method returns.
            processing = ProcessDynamoCoreEventsQueueAsync();
            logger.LogInformation("Initialized");
            // Set last, so a failure above leaves the store uninitialized and a later call tries
            // again.
            isInitialized = true;
        }
    }
}
