/*
 * Applies one batch of edits to a stored view and to its perspectives' ordering formulas in a
 * single database transaction. The view is loaded once together with its columns and parameters,
 * so every edit that names a column or parameter is matched in memory, and all edits go out in one
 * SaveChangesAsync before the commit. If anything throws first, the transaction is disposed
 * without a commit and the file keeps the view as it was.
 */
namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask ApplyViewChangesAsync(ViewChanges changes, IReadOnlyDictionary<Guid, IFormulaNode> orderingFormulasByPerspectiveId)
    {
        // Both arguments are checked before a context is opened, so a null argument leaves the
        // file untouched.
        ArgumentNullException.ThrowIfNull(changes);
        ArgumentNullException.ThrowIfNull(orderingFormulasByPerspectiveId);
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await using (var dbTransaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
            {
                // Without the two Include calls the Columns and Parameters lookups below would
                // find nothing. An unknown view ID throws before any edit is made.
                if (await dbContext.Views.Include(view => view.Columns).Include(view => view.Parameters).FirstOrDefaultAsync(view => view.Id == changes.ViewId).ConfigureAwait(false) is not SqliteView view)
                    throw new SqliteException($"Could not find {nameof(View)} with ID {changes.ViewId} in the workspace.", 19);
                // Null members and empty lists leave the view as it is; predicate and visibility
                // change only when their flags say so, since null is a value for them.
                if (changes.EntityScope is not null)
                    dbContext.Entry(view).Property(gotView => gotView.ViewDomain).CurrentValue = new EntityScopeViewDomain(changes.EntityScope);
                if (changes.Name is not null)
                    view.Name = changes.Name;
                if (changes.IsPredicateChanged)
                    view.Predicate = changes.Predicate!;
                if (changes.IsVisibilityChanged)
                    view.Visibility = changes.Visibility!;
                if (changes.IsAlertingByDefault is bool isAlertingByDefault)
                    view.IsAlertingByDefault = isAlertingByDefault;
                // Deletes come before renames and creations. An ID that names no parameter of this
                // view is skipped without error.
                foreach (var parameterId in changes.DeletedParameterIds ?? [])
                    if (view.Parameters.FirstOrDefault(parameter => parameter.Id == parameterId) is SqliteViewParameter parameter)
                        _ = dbContext.ViewParameters.Remove(parameter);
                foreach (var (parameterId, name) in changes.RenamedParameters ?? new Dictionary<Guid, string>())
                    if (view.Parameters.FirstOrDefault(parameter => parameter.Id == parameterId) is SqliteViewParameter parameter)
                        parameter.Name = name;
                foreach (var parameter in changes.CreatedParameters ?? [])
                    _ = await dbContext.ViewParameters.AddAsync(new SqliteViewParameter { Id = parameter.Id, View = view, Name = parameter.Name, DataType = parameter.DataType, TraitId = parameter.TraitId }).ConfigureAwait(false);
                foreach (var columnId in changes.DeletedColumnIds ?? [])
                    if (view.Columns.FirstOrDefault(column => column.Id == columnId) is SqliteViewColumn column)
                        _ = dbContext.ViewColumns.Remove(column);
                // Only Name and Display are copied; a column ID not in this view is ignored.
                foreach (var updatedColumn in changes.UpdatedColumns ?? [])
                    if (view.Columns.FirstOrDefault(column => column.Id == updatedColumn.Id) is SqliteViewColumn column)
                        (column.Name, column.Display) = (updatedColumn.Name, updatedColumn.Display);
                foreach (var column in changes.CreatedColumns ?? [])
                    _ = await dbContext.ViewColumns.AddAsync(new SqliteViewColumn { Id = column.Id, View = view, Name = column.Name, Display = column.Display }).ConfigureAwait(false);
                // Each perspective is looked up by ID alone, not checked against this view; an ID
                // with no row is skipped. An empty dictionary changes no perspective.
                foreach (var (perspectiveId, orderingFormula) in orderingFormulasByPerspectiveId)
                    if (await dbContext.ViewPerspectives.GetByIdAsync(perspectiveId).ConfigureAwait(false) is SqliteViewPerspective perspective)
                        perspective.OrderingFormula = orderingFormula;
                // One save covers every edit above, and the commit right after it makes them
                // visible together.
                await dbContext.SaveChangesAsync().ConfigureAwait(false);
                await dbTransaction.CommitAsync().ConfigureAwait(false);
            }
        }
    }
}
