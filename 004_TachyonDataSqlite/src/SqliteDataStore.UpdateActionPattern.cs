using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask UpdateActionPatternAsync(ActionPattern pattern)
    {
        ArgumentNullException.ThrowIfNull(pattern);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Update never creates; an unknown ID throws.
            if (await dbContext.ActionPatterns.GetByIdAsync(pattern.Id).ConfigureAwait(false) is not SqliteActionPattern existingPattern)
                throw new InvalidOperationException($"No {nameof(ActionPattern)} with ID {pattern.Id} exists in the workspace.");
            // A new entity built from the pattern supplies the values SetValues copies onto the
            // tracked row.
            dbContext.Entry(existingPattern).CurrentValues.SetValues(new SqliteActionPattern(pattern));
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
