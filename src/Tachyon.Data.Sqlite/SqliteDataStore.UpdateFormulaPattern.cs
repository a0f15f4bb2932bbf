/*
 * Replaces the stored pattern of an existing formula pattern found by its PatternId. One
 * short-lived context loads the row, copies the new value onto it and saves it.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask UpdateFormulaPatternAsync(FormulaPattern pattern)
    {
        // A null pattern throws before a context is created.
        ArgumentNullException.ThrowIfNull(pattern);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Update never creates; an unknown ID throws.
            if (await dbContext.FormulaPatterns.FirstOrDefaultAsync(gotPattern => gotPattern.PatternId == pattern.Id).ConfigureAwait(false) is not SqliteFormulaPattern existingPattern)
                throw new InvalidOperationException($"No {nameof(FormulaPattern)} with ID {pattern.Id} exists in the workspace.");
            // SetValues copies the new scalar values onto the tracked row.
            dbContext.Entry(existingPattern).CurrentValues.SetValues(new { Pattern = pattern });
            // Only Pattern was set on the entry, so the other columns of the row keep their stored
            // values.
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
