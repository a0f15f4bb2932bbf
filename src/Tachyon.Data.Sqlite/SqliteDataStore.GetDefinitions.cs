/*
 * Streams stored definitions out of the workspace file, one read-only query per method. Each
 * method opens its own context, enumerates the rows without tracking and maps each one to the type
 * its caller expects. The context stays open while the caller iterates and is disposed when the
 * enumeration finishes or is disposed.
 */
namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async IAsyncEnumerable<ActionPattern> GetActionPatternsAsync()
    {
        // Only the Pattern column's value is yielded, not the row.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            await foreach (var pattern in dbContext.ActionPatterns.AsNoTracking().Select(pattern => pattern.Pattern).AsAsyncEnumerable().ConfigureAwait(false))
                yield return pattern;
    }

    /// <inheritdoc/>
    public async IAsyncEnumerable<ActionDefinition> GetActionsAsync()
    {
        // The definition's Id comes from the row's ActionId property.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            await foreach (var action in dbContext.Actions.AsNoTracking().AsAsyncEnumerable().ConfigureAwait(false))
                yield return new ActionDefinition { Id = action.ActionId, Name = action.Name, Scope = action.Scope, Target = action.Target, Predicate = action.Predicate, Writes = action.Writes };
    }

    /// <inheritdoc/>
    public async IAsyncEnumerable<FormulaPattern> GetFormulaPatternsAsync()
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            await foreach (var pattern in dbContext.FormulaPatterns.AsNoTracking().Select(pattern => pattern.Pattern).AsAsyncEnumerable().ConfigureAwait(false))
                yield return pattern;
    }

    /// <inheritdoc/>
    public async IAsyncEnumerable<StatusDefinition> GetStatusesAsync()
    {
        // Each row maps one to one onto a StatusDefinition, keeping its formula, visibility and
        // alerting default.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            await foreach (var status in dbContext.Statuses.AsNoTracking().AsAsyncEnumerable().ConfigureAwait(false))
                yield return new StatusDefinition(status.Id, status.Name, status.Formula, status.Visibility, status.IsAlertingByDefault);
    }

    /// <inheritdoc/>
    public async IAsyncEnumerable<(Guid Id, TimingFormulaKind Kind, string Name, IFormulaNode Formula)> GetTimingFormulasAsync()
    {
        // The stored formula is yielded as read, together with its kind and name.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            await foreach (var timingFormula in dbContext.TimingFormulas.AsNoTracking().AsAsyncEnumerable().ConfigureAwait(false))
                yield return (timingFormula.Id, timingFormula.Kind, timingFormula.Name, timingFormula.Formula);
    }

    /// <inheritdoc/>
    public async IAsyncEnumerable<(Guid Id, IEntityScope EntityScope)> GetUserViewsAsync()
    {
        // User views are the views of an entity scope that are not system views.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            await foreach (var view in dbContext.Views.AsNoTracking().Where(view => !view.IsSystem).AsAsyncEnumerable().ConfigureAwait(false))
                if (view.ViewDomain is EntityScopeViewDomain domain)
                    yield return (view.Id, domain.EntityScope);
    }

    /// <inheritdoc/>
    public async IAsyncEnumerable<(Guid Id, string Name, IFormulaNode Display)> GetViewColumnsAsync(Guid viewId)
    {
        // Filtered in the database by view ID; an unknown view yields nothing.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            await foreach (var column in dbContext.ViewColumns.AsNoTracking().Where(column => column.ViewId == viewId).AsAsyncEnumerable().ConfigureAwait(false))
                yield return (column.Id, column.Name, column.Display);
    }
}
