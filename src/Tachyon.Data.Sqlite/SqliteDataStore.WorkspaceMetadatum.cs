/*
 * Stores and reads Guid values in workspace metadata keyed by WorkspaceMetadatumKey, with one row
 * per key. The setter finds the row by key with FindAsync, then updates, removes or adds it and
 * saves. The reader returns the stored Guid, or null when no row exists.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey key, Guid? value)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Null removes the entry, a value sets or creates it, and null with no entry is a
            // no-op.
            if (await dbContext.FindAsync<SqliteWorkspaceGuidMetadatum>(key).ConfigureAwait(false) is SqliteWorkspaceGuidMetadatum metadatum)
            {
                // value.Value unwraps the nullable and is reached only after this null check.
                if (value is not null)
                    metadatum.Value = value.Value;
                else
                    dbContext.Remove(metadatum);
            }
            else if (value is not null)
            {
                // The key set here is what later FindAsync calls look the row up by.
                metadatum = new()
                {
                    Key = key,
                    Value = value.Value
                };
                _ = await dbContext.WorkspaceMetadata.AddAsync(metadatum).ConfigureAwait(false);
            }
            // Removals and new rows are written here. With a null value and no row, this saves
            // nothing.
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<Guid?> TryGetWorkspaceGuidMetadatum(WorkspaceMetadatumKey key)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Returns null when no entry exists for the key.
            return (await dbContext.FindAsync<SqliteWorkspaceGuidMetadatum>(key).ConfigureAwait(false))?.Value;
        }
    }
}
