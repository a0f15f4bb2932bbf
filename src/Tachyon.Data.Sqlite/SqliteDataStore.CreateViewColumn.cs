/*
 * Adds a column to an existing view, and throws if the view is missing.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask CreateViewColumnAsync(Guid id, Guid viewId, string name, IFormulaNode? display)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The parent view must already exist; if it doesn't, a SqliteException with code 19 is
            // thrown before anything is added.
            if (await dbContext.Views.GetByIdAsync(viewId).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find {nameof(View)} with ID {viewId} in the workspace.", 19);
            // The tracked view is linked through its navigation, so the column's link to it is set
            // when the row is saved.
            var column = new SqliteViewColumn
            {
                Id = id,
                Name = name,
                Display = display,
                View = view
            };
            _ = await dbContext.ViewColumns.AddAsync(column).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
