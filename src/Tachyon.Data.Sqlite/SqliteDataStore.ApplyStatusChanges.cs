/*
 * Applies deletions, updates and creations of statuses as one SQLite transaction, in the same
 * order as the action variant. Null collections count as empty.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask ApplyStatusChangesAsync(StatusChanges changes)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await using (var dbTransaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
            {
                var deletedStatusIds = changes.DeletedStatusIds ?? [];
                if (deletedStatusIds.Count > 0)
                    _ = await dbContext.Statuses.Where(s => deletedStatusIds.Contains(s.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                // A status that can't be found, even one deleted just above, is skipped without
                // error, where the action variant throws.
                foreach (var updatedStatus in changes.UpdatedStatuses ?? [])
                {
                    if (await dbContext.Statuses.GetByIdAsync(updatedStatus.Id).ConfigureAwait(false) is SqliteStatus status)
                        dbContext.Entry(status).CurrentValues.SetValues(updatedStatus);
                }
                // A null CreatedStatuses makes the comparison null, which counts as false, so
                // nothing is added.
                if (changes.CreatedStatuses?.Count > 0)
                {
                    foreach (var status in changes.CreatedStatuses)
                        _ = await dbContext.Statuses.AddAsync(new(status)).ConfigureAwait(false);
                }
                await dbContext.SaveChangesAsync().ConfigureAwait(false);
                await dbTransaction.CommitAsync().ConfigureAwait(false);
            }
        }
    }
}
