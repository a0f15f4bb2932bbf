/*
 * Adds a parameter, with its data type and optional trait, to an existing view, and throws if the
 * view is missing.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask CreateViewParameterAsync(Guid viewId, Guid id, string name, DataType dataType, Guid? traitId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // A missing view throws a SqliteException with code 19, so no parameter is ever added
            // without its parent.
            if (await dbContext.Views.GetByIdAsync(viewId).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find {nameof(View)} with ID {viewId} in the workspace.", 19);
            var parameter = new SqliteViewParameter
            {
                Id = id,
                Name = name,
                DataType = dataType,
                TraitId = traitId,
                View = view
            };
            _ = await dbContext.ViewParameters.AddAsync(parameter).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
