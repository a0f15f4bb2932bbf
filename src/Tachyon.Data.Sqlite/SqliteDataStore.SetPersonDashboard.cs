/*
 * Writes one person's settings: dashboard tiles, switch view, per-status and per-view alert flags,
 * and a timing formula per kind. Each method first loads the person (and the status or view when
 * one is named) and throws a SqliteException with code 19 if one is missing. The single-value
 * setters share one pattern: an existing row is updated, or removed when the new value is null,
 * and a row is added only when there was none and the value is not null. The dashboard setter
 * instead replaces every tile in one transaction.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask SetPersonDashboardAsync(Guid personId, IReadOnlyList<IDashboardTile>? tiles)
    {
        // Replaces the whole dashboard: old tiles are deleted, then the given list is stored in
        // order, in one transaction. Null tiles leave none.
        tiles ??= [];
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await using (var dbTransaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
            {
                // The person is checked inside the transaction before the delete, so an unknown Id
                // throws and leaves the old tiles in place.
                var person = await dbContext.People.GetByIdAsync(personId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find {nameof(Person)} with ID {personId} in the workspace.", 19);
                // ExecuteDeleteAsync runs at once, inside the transaction, without loading the
                // tiles. The new rows are only written at SaveChangesAsync below, so the person's
                // old tiles are gone before any of the given ones are stored.
                _ = await dbContext.PersonDashboardTiles.Where(tile => tile.PersonId == personId).ExecuteDeleteAsync().ConfigureAwait(false);
                for (var index = 0; index < tiles.Count; ++index)
                {
                    // Order values are spaced 100 apart.
                    const int increment = 100;
                    // The order comes from the list position: index 0 gives 100 and index 2 gives
                    // 300, so the read side returns tiles in input order.
                    var newOrder = (index + 1) * increment;
                    SqliteDashboardTile newTile;
                    // The tile's runtime type chooses the row's shape: a status tile sets Status,
                    // and a chart tile sets Chart and View.
                    switch (tiles[index])
                    {
                    case DashboardStatusTile statusTile:
                        newTile = new SqliteDashboardTile
                        {
                            Id = statusTile.Id,
                            Order = newOrder,
                            Person = person,
                            Status = await dbContext.Statuses.GetByIdAsync(statusTile.StatusId).ConfigureAwait(false)
                        };
                        break;
                    // Chart tiles store both the chart definition and the view it draws from.
                    case DashboardChartTile chartTile:
                        newTile = new SqliteDashboardTile
                        {
                            Id = chartTile.Id,
                            Order = newOrder,
                            Person = person,
                            Chart = chartTile.Chart,
                            View = await dbContext.Views.GetByIdAsync(chartTile.ViewId).ConfigureAwait(false)
                        };
                        break;
                    // Any other tile type is skipped and nothing is added. Its order number is
                    // still used up, so [status, other, chart] stores orders 100 and 300.
                    default:
                        continue;
                    }
                    // The tile keeps the Id it came in with; every row is only staged until the
                    // save below.
                    _ = await dbContext.PersonDashboardTiles.AddAsync(newTile).ConfigureAwait(false);
                }
                // One save writes every staged tile, and the commit then makes the delete and the
                // inserts visible together. If anything throws before the commit, disposing the
                // transaction rolls both back.
                await dbContext.SaveChangesAsync().ConfigureAwait(false);
                await dbTransaction.CommitAsync().ConfigureAwait(false);
            }
        }
    }

    /// <inheritdoc/>
    public async ValueTask SetPersonSwitchViewAsync(Guid personId, Guid? viewId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The person is loaded first because a new row links to it through its navigation, and
            // a missing person throws before any change.
            var gotPerson = await dbContext.People.GetByIdAsync(personId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find {nameof(Person)} with ID {personId} in the workspace.", 19);
            // Each person has at most one switch-view row, and this lookup finds it if it exists.
            if (await dbContext.PersonSwitchViews.FirstOrDefaultAsync(psv => psv.PersonId == personId).ConfigureAwait(false) is SqlitePersonSwitchView switchView)
            {
                // An existing row only has its ViewId changed, and that view isn't loaded here. A
                // null viewId deletes the row, so GetPersonSwitchViewAsync then returns null.
                if (viewId is Guid guid)
                    switchView.ViewId = guid;
                else
                    _ = dbContext.PersonSwitchViews.Remove(switchView);
            }
            else if (viewId is Guid newViewId)
            {
                switchView = new() { ViewId = newViewId };
                switchView.Person = gotPerson;
                // The new row's view is set from a lookup in the same context, next to the ViewId
                // set above.
                switchView.View = await dbContext.Views.GetByIdAsync(newViewId).ConfigureAwait(false);
                _ = dbContext.PersonSwitchViews.Add(switchView);
            }
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask SetPersonStatusAlertingAsync(Guid personId, Guid statusId, bool? isAlerting)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The status is checked before the person, so when both are missing the exception
            // names the status.
            var gotStatus = await dbContext.Statuses.GetByIdAsync(statusId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find {nameof(Status)} with ID {statusId} in the workspace.", 19);
            var gotPerson = await dbContext.People.GetByIdAsync(personId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find {nameof(Person)} with ID {personId} in the workspace.", 19);
            // A row is keyed by the pair of status and person.
            if (await dbContext.PersonStatusAlerting.FirstOrDefaultAsync(psa => psa.StatusId == statusId && psa.PersonId == personId).ConfigureAwait(false) is SqlitePersonStatusAlerting personStatusAlerting)
            {
                // true or false updates the flag in place, while null deletes the row, so the
                // status then drops out of GetPersonStatusAlertingAsync.
                if (isAlerting is not null)
                    personStatusAlerting.IsAlerting = (bool)isAlerting;
                else
                    _ = dbContext.PersonStatusAlerting.Remove(personStatusAlerting);
            }
            else if (isAlerting is not null)
            {
                personStatusAlerting = new SqlitePersonStatusAlerting();
                personStatusAlerting.Status = gotStatus;
                personStatusAlerting.Person = gotPerson;
                personStatusAlerting.IsAlerting = (bool)isAlerting;
                _ = dbContext.PersonStatusAlerting.Add(personStatusAlerting);
            }
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask SetPersonTimingFormulaAsync(Guid personId, TimingFormulaKind kind, Guid? timingFormulaId)
    {
        // One row per person and timing-formula kind; GetPersonTimingFormulasAsync reads these as
        // a dictionary by kind.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The person must exist even when the call only clears a formula.
            var gotPerson = await dbContext.People.GetByIdAsync(personId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find {nameof(Person)} with ID {personId} in the workspace.", 19);
            if (await dbContext.PersonTimingFormulas.FirstOrDefaultAsync(pa => pa.PersonId == personId && pa.Kind == kind).ConfigureAwait(false) is SqlitePersonTimingFormula personTimingFormula)
            {
                // The tracked row takes the new formula ID.
                if (timingFormulaId is Guid guid)
                    personTimingFormula.TimingFormulaId = guid;
                else
                    _ = dbContext.PersonTimingFormulas.Remove(personTimingFormula);
            }
            else if (timingFormulaId is Guid newFormulaId)
            {
                personTimingFormula = new()
                {
                    Person = gotPerson,
                    Kind = kind,
                    TimingFormula = await dbContext.TimingFormulas.GetByIdAsync(newFormulaId).ConfigureAwait(false)
                };
                _ = dbContext.PersonTimingFormulas.Add(personTimingFormula);
            }
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask SetPersonViewAlertingAsync(Guid personId, Guid viewId, bool? isAlerting)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The view is checked before the person, so when both are missing the exception names
            // the view.
            var gotView = await dbContext.Views.GetByIdAsync(viewId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find {nameof(View)} with ID {viewId} in the workspace.", 19);
            var gotPerson = await dbContext.People.GetByIdAsync(personId).ConfigureAwait(false) ?? throw new SqliteException($"Could not find {nameof(Person)} with ID {personId} in the workspace.", 19);
            if (await dbContext.PersonViewAlerting.FirstOrDefaultAsync(pva => pva.ViewId == viewId && pva.PersonId == personId).ConfigureAwait(false) is SqlitePersonViewAlerting personViewAlerting)
            {
                // Same three-way rule as status alerting: a value updates, null removes, and null
                // with no row does nothing.
                if (isAlerting is not null)
                    personViewAlerting.IsAlerting = (bool)isAlerting;
                else
                    _ = dbContext.PersonViewAlerting.Remove(personViewAlerting);
            }
            else if (isAlerting is not null)
            {
                personViewAlerting = new SqlitePersonViewAlerting();
                personViewAlerting.View = gotView;
                personViewAlerting.Person = gotPerson;
                personViewAlerting.IsAlerting = (bool)isAlerting;
                _ = dbContext.PersonViewAlerting.Add(personViewAlerting);
            }
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
