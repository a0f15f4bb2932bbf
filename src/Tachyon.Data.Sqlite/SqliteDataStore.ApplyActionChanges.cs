using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask ApplyActionChangesAsync(ActionChanges changes)
    {
        // Applies deletions, updates and creations of actions as one SQLite transaction. The
        // deletes run at once as a bulk statement, updates and inserts go through the change
        // tracker, and one save followed by the commit writes them together. An exception before
        // the commit disposes the transaction without committing, so nothing is kept.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await using (var dbTransaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
            {
                // Unlike the status and formula variants, none of the three collections is
                // null-coalesced here, so each must be non-null.
                var deletedActionIds = changes.DeletedActionIds;
                if (deletedActionIds.Count > 0)
                    _ = await dbContext.Actions.Where(a => deletedActionIds.Contains(a.ActionId)).ExecuteDeleteAsync().ConfigureAwait(false);
                foreach (var updatedAction in changes.UpdatedActions)
                {
                    // SingleAsync throws if no row has this Id, which includes an Id deleted just
                    // above, and the whole transaction is then rolled back.
                    var gotUpdatedAction = await dbContext.Actions.SingleAsync(a => a.ActionId == updatedAction.Id).ConfigureAwait(false);
                    // SetValues with an anonymous object copies only the five properties it names,
                    // matched by name. Every other column of the action keeps its stored value.
                    dbContext.Entry(gotUpdatedAction).CurrentValues.SetValues(new { updatedAction.Name, updatedAction.Scope, updatedAction.Target, updatedAction.Predicate, updatedAction.Writes });
                }
                if (changes.CreatedActions.Count > 0)
                {
                    foreach (var action in changes.CreatedActions)
                        _ = await dbContext.Actions.AddAsync(new(action)).ConfigureAwait(false);
                }
                await dbContext.SaveChangesAsync().ConfigureAwait(false);
                await dbTransaction.CommitAsync().ConfigureAwait(false);
            }
        }
    }
}
