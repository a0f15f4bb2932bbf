/*
 * Replaces the whole preset lineage in one transaction, and stores each ancestor's list position
 * as its Ordinal.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask SetPresetLineageAsync(IReadOnlyList<PresetAncestor> lineage)
    {
        ArgumentNullException.ThrowIfNull(lineage);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await using (var dbTransaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
            {
                // With no filter, the delete clears every lineage row at once, so only the
                // ancestors in the new list remain after the commit.
                _ = await dbContext.PresetLineage.ExecuteDeleteAsync().ConfigureAwait(false);
                var order = 0;
                // Ordinals run 0, 1, 2… in list order, so an empty list leaves the table empty and
                // a three-item list stores 0 to 2.
                foreach (var ancestor in lineage)
                    _ = await dbContext.PresetLineage.AddAsync(new SqlitePresetAncestor { Ordinal = order++, Ancestor = ancestor }).ConfigureAwait(false);
                await dbContext.SaveChangesAsync().ConfigureAwait(false);
                await dbTransaction.CommitAsync().ConfigureAwait(false);
            }
        }
    }
}
