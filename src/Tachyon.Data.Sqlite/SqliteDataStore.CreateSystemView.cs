/*
 * Creates system views, each flagged IsSystem, that differ only in their view domain: active
 * assignments, an entity scope, or a trait subject. Each method builds one SqliteView, adds it
 * through a fresh context and saves at once. No method here checks whether the Id is already in
 * use.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask CreateActiveAssignmentsViewAsync(Guid id, string name)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // This overload takes no scope or subject, because its domain is built without
            // arguments.
            var view = new SqliteView
            {
                Id = id,
                Name = name,
                ViewDomain = new ActiveAssignmentsViewDomain(),
                IsSystem = true
            };
            _ = await dbContext.Views.AddAsync(view).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask CreateSystemViewAsync(Guid id, IEntityScope entityScope, string name)
    {
        // The scope is checked before a context is opened, so a null argument throws before
        // anything touches the database.
        ArgumentNullException.ThrowIfNull(entityScope);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            var view = new SqliteView
            {
                Id = id,
                Name = name,
                ViewDomain = new EntityScopeViewDomain(entityScope),
                IsSystem = true
            };
            _ = await dbContext.Views.AddAsync(view).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask CreateSystemViewAsync(Guid id, ITraitSubject traitSubject, string name)
    {
        // Same order as the entity-scope overload: the null check comes first, then one view is
        // added and saved.
        ArgumentNullException.ThrowIfNull(traitSubject);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            var view = new SqliteView
            {
                Id = id,
                Name = name,
                ViewDomain = new TraitSubjectViewDomain(traitSubject),
                IsSystem = true
            };
            _ = await dbContext.Views.AddAsync(view).ConfigureAwait(false);
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
