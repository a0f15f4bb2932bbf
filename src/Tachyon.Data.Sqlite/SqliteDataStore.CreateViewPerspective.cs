/*
 * Adds a perspective for one person to an existing view, and throws if the view is missing.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask CreateViewPerspectiveAsync(Guid id, Guid viewId, Guid perspectivePersonId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // A missing view throws a SqliteException with code 19 before anything is added.
            if (await dbContext.Views.GetByIdAsync(viewId).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find {nameof(View)} with ID {viewId} in the workspace.", 19);
            var perspective = new SqliteViewPerspective
            {
                Id = id,
                PersonId = perspectivePersonId,
                View = view
            };
            _ = await dbContext.ViewPerspectives.AddAsync(perspective).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
