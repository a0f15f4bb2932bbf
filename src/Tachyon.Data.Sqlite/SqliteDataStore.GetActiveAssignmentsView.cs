/*
 * Reads system views back by their domain: the active assignments view, or the view for a given
 * entity scope or trait subject. Each method opens its own context, builds the domain value to
 * look for and compares it with the stored ViewDomain inside the query. It then returns the view's
 * ID, name, predicate and visibility as a tuple. A missing view throws SqliteException with code
 * 19 in place of returning a default.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask<(Guid Id, string Name, IFormulaNode? Predicate, IFormulaNode? Visibility)> GetActiveAssignmentsViewAsync()
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The view is looked up by its domain, compared as stored, so there is one active
            // assignments view.
            IViewDomain activeAssignmentsViewDomain = new ActiveAssignmentsViewDomain();
            // Only the domain is compared here, not IsSystem.
            if (await dbContext.Views.FirstOrDefaultAsync(view => view.ViewDomain == activeAssignmentsViewDomain).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find Active {nameof(View)} in the workspace.", 19);
            // The tuple holds values read from the loaded row, and the context is disposed once it
            // is returned.
            return (view.Id, view.Name, view.Predicate, view.Visibility);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<(Guid Id, string Name, IFormulaNode? Predicate, IFormulaNode? Visibility)> GetSystemViewAsync(IEntityScope entityScope)
    {
        // A null scope throws ArgumentNullException before the context opens.
        ArgumentNullException.ThrowIfNull(entityScope);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The first match is taken, so one view per entity scope is assumed.
            if (await dbContext.Views.FirstOrDefaultAsync(view => view.IsSystem && view.ViewDomain == (IViewDomain)new EntityScopeViewDomain(entityScope)).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find {nameof(View)} with {nameof(EntityScope)} {entityScope} in the workspace.", 19);
            return (view.Id, view.Name, view.Predicate, view.Visibility);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<(Guid Id, string Name, IFormulaNode? Predicate, IFormulaNode? Visibility)> GetSystemViewAsync(ITraitSubject traitSubject)
    {
        // A null subject throws before any database work.
        ArgumentNullException.ThrowIfNull(traitSubject);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The first match is taken, so one view per trait subject is assumed.
            if (await dbContext.Views.FirstOrDefaultAsync(view => view.ViewDomain == (IViewDomain)new TraitSubjectViewDomain(traitSubject)).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find {nameof(View)} with {nameof(TraitSubject)} {traitSubject} in the workspace.", 19);
            return (view.Id, view.Name, view.Predicate, view.Visibility);
        }
    }
}
