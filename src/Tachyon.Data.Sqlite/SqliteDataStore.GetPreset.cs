/*
 * Reads the preset lineage in the order SetPresetLineageAsync stored it, by Ordinal from 0 upward.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask<IReadOnlyList<PresetAncestor>> GetPresetLineageAsync()
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            return await dbContext.PresetLineage.OrderBy(pa => pa.Ordinal).Select(pa => pa.Ancestor).ToListAsync().ConfigureAwait(false);
        }
    }
}
