/*
 * Adds a new formula pattern after checking that no stored pattern has the same Id, then saves it,
 * all in one short-lived context.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask CreateFormulaPatternAsync(FormulaPattern pattern)
    {
        ArgumentNullException.ThrowIfNull(pattern);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            if (await dbContext.FormulaPatterns.AnyAsync(p => p.PatternId == pattern.Id).ConfigureAwait(false))
                throw new InvalidOperationException($"A {nameof(FormulaPattern)} with ID {pattern.Id} already exists in the workspace.");
            // The first constructor argument is passed as default and the pattern supplies the
            // rest; a duplicate Id has already thrown above, so nothing is written for it.
            _ = await dbContext.FormulaPatterns.AddAsync(new SqliteFormulaPattern(default, pattern)).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
