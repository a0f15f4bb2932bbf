/*
 * Updates views, view columns, parameters and perspectives. Most methods here run one
 * ExecuteUpdateAsync: a single UPDATE runs at once, loads no entity and bypasses the change
 * tracker, so an Id that matches no row changes nothing and raises no error. Only the column-order
 * method opens a transaction and mixes direct updates with tracked inserts.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask UpdateViewAsync(Guid id, string name, IFormulaNode? predicate, IFormulaNode? visibility)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.Views.Where(view => view.Id == id).ExecuteUpdateAsync(setters => setters
                .SetProperty(view => view.Name, name)
                .SetProperty(view => view.Predicate, predicate)
                .SetProperty(view => view.Visibility, visibility)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask UpdateViewColumnDisplayAsync(Guid id, IFormulaNode? display)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.ViewColumns.Where(column => column.Id == id).ExecuteUpdateAsync(setters => setters
                .SetProperty(column => column.Display, display)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask UpdateViewFormulasAsync(Guid id, IFormulaNode? predicate, IFormulaNode? visibility)
    {
        // Name is left alone; only the two formulas are replaced, and null clears them.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.Views.Where(view => view.Id == id).ExecuteUpdateAsync(setters => setters
                .SetProperty(view => view.Predicate, predicate)
                .SetProperty(view => view.Visibility, visibility)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask UpdateViewParameterAsync(Guid id, string name)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.ViewParameters.Where(parameter => parameter.Id == id).ExecuteUpdateAsync(setters => setters
                .SetProperty(parameter => parameter.Name, name)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask UpdateViewPerspectiveColumnOrderAsync(Guid id, IReadOnlyList<Guid> columnIds)
    {
        ArgumentNullException.ThrowIfNull(columnIds);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The transaction covers the immediate updates and the later inserts, so a failure
            // partway rolls both back.
            await using (var transaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
            {
                // A missing perspective throws a SqliteException with code 19 before any order is
                // changed.
                if (await dbContext.ViewPerspectives.GetByIdAsync(id).ConfigureAwait(false) is not SqliteViewPerspective viewPerspective)
                    throw new SqliteException($"Could not find {nameof(ViewPerspective)} with ID {id} in the workspace.", 19);
                var order = 0;
                foreach (var columnId in columnIds)
                {
                    // The update returns the number of rows it changed. Zero means this
                    // perspective has no row for the column yet, so a new row is staged with the
                    // same order. Example: for [A, B], where only A has a row, A is updated to 0
                    // at once and B is inserted with 1 at the save.
                    if (await dbContext.ViewPerspectiveColumns
                        .Where(perspectiveColumn => perspectiveColumn.PerspectiveId == id && perspectiveColumn.ColumnId == columnId)
                        .ExecuteUpdateAsync(setters => setters.SetProperty(perspectiveColumn => perspectiveColumn.Order, order)).ConfigureAwait(false) == 0)
                        _ = await dbContext.ViewPerspectiveColumns.AddAsync(new SqliteViewPerspectiveColumn
                        {
                            Perspective = viewPerspective,
                            Column = await dbContext.ViewColumns.GetByIdAsync(columnId).ConfigureAwait(false),
                            Order = order
                        }).ConfigureAwait(false);
                    // Order counts every position in the list, added or updated. Rows for columns
                    // not in the list keep their old Order and are not removed.
                    ++order;
                }
                // The save only writes the inserts staged above, because the updates have already
                // run.
                await dbContext.SaveChangesAsync().ConfigureAwait(false);
                await transaction.CommitAsync().ConfigureAwait(false);
            }
        }
    }

    /// <inheritdoc/>
    public async ValueTask UpdateViewPerspectiveChartAsync(Guid id, ChartDefinition? chart)
    {
        // A null chart clears the stored chart.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.ViewPerspectives.Where(viewPerspective => viewPerspective.Id == id).ExecuteUpdateAsync(setters => setters
                .SetProperty(viewPerspective => viewPerspective.Chart, chart)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask UpdateViewPerspectiveOrderingAsync(Guid id, IFormulaNode? orderingFormula, bool orderingDescending)
    {
        // The formula and the direction are written together. A null formula clears the ordering,
        // but the descending flag is still stored.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.ViewPerspectives.Where(viewPerspective => viewPerspective.Id == id).ExecuteUpdateAsync(setters => setters
                .SetProperty(viewPerspective => viewPerspective.OrderingFormula, orderingFormula)
                .SetProperty(viewPerspective => viewPerspective.OrderingDescending, orderingDescending)).ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public async ValueTask UpdateViewPredicateAsync(Guid id, IFormulaNode? predicate)
    {
        // Only the predicate changes; visibility and name stay as they are.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.Views.Where(view => view.Id == id).ExecuteUpdateAsync(setters => setters
                .SetProperty(view => view.Predicate, predicate)).ConfigureAwait(false);
    }
}
