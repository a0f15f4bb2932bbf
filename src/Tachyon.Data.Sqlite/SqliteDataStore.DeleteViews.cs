/*
 * Deletes view perspectives or views by Id, or one view column.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask DeleteViewPerspectivesAsync(IEnumerable<Guid> ids)
    {
        ArgumentNullException.ThrowIfNull(ids);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.ViewPerspectives.Where(perspective => ids.Contains(perspective.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask DeleteViewsAsync(IEnumerable<Guid> ids)
    {
        ArgumentNullException.ThrowIfNull(ids);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.Views.Where(view => ids.Contains(view.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask DeleteViewColumnAsync(Guid id)
    {
        // The column is loaded and removed through the change tracker, not with a bulk delete. A
        // missing Id skips the Remove, and the save then has nothing to write.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            if (await dbContext.ViewColumns.GetByIdAsync(id).ConfigureAwait(false) is SqliteViewColumn column)
                _ = dbContext.ViewColumns.Remove(column);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
