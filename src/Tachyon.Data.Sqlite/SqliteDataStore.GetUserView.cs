/*
 * Reads per-view settings and per-person view state: the default alerting flag, a user view with
 * its parameters, the parameter values and perspective stored for one person, and a perspective's
 * chart. Each method opens its own short-lived context and shapes the result into tuples, lists or
 * dictionaries before that context is disposed. Missing rows are handled differently per method.
 * Some throw SqliteException with code 19, and GetUserViewAsync throws InvalidOperationException.
 * The chart and parameter value reads return null or an empty dictionary.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask<bool> GetViewIsAlertingByDefaultAsync(Guid viewId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // A missing view throws in place of returning a default.
            if (await dbContext.Views.GetByIdAsync(viewId).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find {nameof(View)} with ID {viewId} in the workspace.", 19);
            // The stored flag is returned as is. SetViewIsAlertingByDefaultAsync writes it with a
            // bulk update.
            return view.IsAlertingByDefault;
        }
    }

    /// <inheritdoc/>
    public async ValueTask<(string Name, IFormulaNode? Predicate, IFormulaNode? Visibility, IReadOnlyList<(Guid Id, string Name, DataType Type, Guid? traitId)> Parameters)> GetUserViewAsync(Guid id)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Include loads parameters in the same query. A missing view throws
            // InvalidOperationException here, not SqliteException.
            if (await dbContext.Views.Include(view => view.Parameters).FirstOrDefaultAsync(view => view.Id == id).ConfigureAwait(false) is not SqliteView view)
                throw new InvalidOperationException($"Could not find view with ID {id}");
            // Parameters are copied into the list in the order the Include loaded them. No OrderBy
            // is applied to them here.
            return (view.Name, view.Predicate, view.Visibility, view.Parameters.Select(parameter => (parameter.Id, parameter.Name, parameter.DataType, parameter.TraitId)).ToList());
        }
    }

    /// <inheritdoc/>
    public async ValueTask<IReadOnlyDictionary<Guid, IViewEntryValue>> GetUserViewParameterValuesAsync(Guid viewId, Guid perspectivePersonId)
    {
        // Returns an empty dictionary when no values are stored for this person and view.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            return (await dbContext.ViewParameterValues
                .Where(value => value.Perspective!.ViewId == viewId && value.Perspective.PersonId == perspectivePersonId)
                .Select(value => new { value.ParameterId, value.Value })
                .ToListAsync().ConfigureAwait(false))
                .ToDictionary(value => value.ParameterId, value => value.Value);
    }

    /// <inheritdoc/>
    public async ValueTask<(Guid Id, IFormulaNode OrderingFormula, bool OrderingDescending, IReadOnlyList<Guid> ColumnIds)> GetViewPerspectiveAsync(Guid viewId, Guid perspectivePersonId)
    {
        // The perspective is found by the pair of view ID and person ID. If several rows match,
        // FirstOrDefaultAsync takes one of them.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Column IDs are projected in Order, so the list matches what
            // UpdateViewPerspectiveColumnOrderAsync wrote.
            var viewPerspective = await dbContext.ViewPerspectives
                .Where(viewPerspective => viewPerspective.ViewId == viewId && viewPerspective.PersonId == perspectivePersonId)
                .Select(viewPerspective => new
                {
                    viewPerspective.Id,
                    viewPerspective.OrderingFormula,
                    viewPerspective.OrderingDescending,
                    ColumnIds = viewPerspective.Columns.OrderBy(column => column.Order).Select(column => column.ColumnId)
                })
                .FirstOrDefaultAsync().ConfigureAwait(false)
                ?? throw new SqliteException($"Could not find {nameof(ViewPerspective)} for View with ID {viewId} and {nameof(Person)} with ID {perspectivePersonId}", 19);
            // The column IDs were loaded by the query above, already sorted by Order. ToList
            // copies them into the returned list, so two columns with Order 100 and 200 come back
            // in that order.
            return (
                viewPerspective.Id,
                viewPerspective.OrderingFormula,
                viewPerspective.OrderingDescending,
                viewPerspective.ColumnIds.ToList());
        }
    }

    /// <inheritdoc/>
    public async ValueTask<ChartDefinition?> GetViewPerspectiveChartAsync(Guid id)
    {
        // Only the Chart column is projected, so the rest of the perspective is not loaded.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Returns null both for an unknown perspective and for one with no chart.
            return await dbContext.ViewPerspectives.Where(perspective => perspective.Id == id).Select(perspective => perspective.Chart).FirstOrDefaultAsync().ConfigureAwait(false);
        }
    }
}
