/*
 * Replaces the stored pattern of an existing action pattern found by its PatternId. The row is
 * loaded, the new value is copied onto it and the change is saved, all through one short-lived
 * context.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask UpdateActionPatternAsync(ActionPattern pattern)
    {
        // A null pattern throws before any database work.
        ArgumentNullException.ThrowIfNull(pattern);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Update never creates; an unknown ID throws.
            if (await dbContext.ActionPatterns.FirstOrDefaultAsync(gotPattern => gotPattern.PatternId == pattern.Id).ConfigureAwait(false) is not SqliteActionPattern existingPattern)
                throw new InvalidOperationException($"No {nameof(ActionPattern)} with ID {pattern.Id} exists in the workspace.");
            // SetValues copies the new pattern onto the tracked row.
            dbContext.Entry(existingPattern).CurrentValues.SetValues(new { Pattern = pattern });
            // The anonymous object carries only Pattern, so no other property of the row is
            // changed by the save.
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
