/*
 * Stores a new user view for an entity scope, with its own predicate and optional visibility,
 * through one short-lived context and one save. IsSystem is not set here, and GetSystemViewAsync
 * for an entity scope matches only views with IsSystem.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask CreateUserViewAsync(Guid id, IEntityScope entityScope, string name, IFormulaNode predicate, IFormulaNode? visibility)
    {
        // A null scope throws before any context is opened.
        ArgumentNullException.ThrowIfNull(entityScope);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // User views carry their own predicate and optional visibility, unlike the system
            // views.
            var view = new SqliteView
            {
                Id = id,
                Name = name,
                ViewDomain = new EntityScopeViewDomain(entityScope),
                Predicate = predicate,
                Visibility = visibility
            };
            _ = await dbContext.Views.AddAsync(view).ConfigureAwait(false);
            // The row is inserted here, so a repeated ID fails at this point and not at AddAsync.
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
