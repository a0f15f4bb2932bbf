/*
 * Removes the formula pattern whose PatternId matches the given ID. The lookup, removal and save
 * share one short-lived context.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask DeleteFormulaPatternAsync(Guid id)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // An unknown ID is a no-op, not an error.
            if (await dbContext.FormulaPatterns.FirstOrDefaultAsync(pattern => pattern.PatternId == id).ConfigureAwait(false) is SqliteFormulaPattern pattern)
                _ = dbContext.FormulaPatterns.Remove(pattern);
            // With no match, this save writes nothing.
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
