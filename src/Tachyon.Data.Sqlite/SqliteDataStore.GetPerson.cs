/*
 * Reads the settings stored for one person: dashboard tiles, the switch view, per-status and
 * per-view alert flags, and timing formulas by kind. Each method opens a fresh context and runs
 * one query filtered by person. A missing entry reads back as null or as an absent dictionary key,
 * which matches how the Set methods remove rows in place of storing null.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask<IReadOnlyList<IDashboardTile>?> GetPersonDashboardAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Only the four columns needed to build tiles are fetched, already sorted by Order,
            // which SetPersonDashboardAsync assigns as 100, 200, 300 and so on.
            var tiles = await dbContext.PersonDashboardTiles.Where(pdt => pdt.PersonId == personId).OrderBy(pdt => pdt.Order).Select(pdt => new { pdt.Id, pdt.StatusId, pdt.ViewId, pdt.Chart }).ToListAsync().ConfigureAwait(false);
            var dashboard = new List<IDashboardTile>();
            // ViewId is tested first, so a row with both a view and a status becomes a chart tile,
            // and a row with neither is skipped.
            foreach (var tile in tiles)
            {
                // A tile with a view becomes a chart tile; a tile with a status becomes a status
                // tile.
                if (tile.ViewId is Guid viewId)
                    dashboard.Add(new DashboardChartTile(tile.Id, viewId, tile.Chart));
                else if (tile.StatusId is Guid statusId)
                    dashboard.Add(new DashboardStatusTile(tile.Id, statusId));
            }
            // A person with no tiles stored has no dashboard.
            return dashboard.Count > 0 ? dashboard : null;
        }
    }

    /// <inheritdoc/>
    public async ValueTask<Guid?> GetPersonSwitchViewAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The cast to Guid? makes a person with no row read back as null instead of
            // Guid.Empty. SingleOrDefaultAsync throws if the person has more than one row.
            return await dbContext.PersonSwitchViews.Where(psv => psv.PersonId == personId).Select(psv => (Guid?)psv.ViewId).SingleOrDefaultAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<IReadOnlyDictionary<Guid, bool>> GetPersonStatusAlertingAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // A status with no row for this person is missing from the dictionary, and
            // ToDictionaryAsync throws if two rows share a StatusId.
            return await dbContext.PersonStatusAlerting.Where(psa => psa.PersonId == personId).ToDictionaryAsync(psa => psa.StatusId, psa => psa.IsAlerting).ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<IReadOnlyDictionary<TimingFormulaKind, Guid>> GetPersonTimingFormulasAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // SetPersonTimingFormulaAsync removes rows in place of storing null.
            return await dbContext.PersonTimingFormulas.Where(pa => pa.PersonId == personId).ToDictionaryAsync(pa => pa.Kind, pa => pa.TimingFormulaId).ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<IReadOnlyDictionary<Guid, bool>> GetPersonViewAlertingAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Same shape as status alerting: keys are view Ids, and a view with no row is absent,
            // not false.
            return await dbContext.PersonViewAlerting.Where(pva => pva.PersonId == personId).ToDictionaryAsync(pva => pva.ViewId, pva => pva.IsAlerting).ConfigureAwait(false);
        }
    }
}
