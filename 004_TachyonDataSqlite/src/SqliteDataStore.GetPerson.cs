using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask<IReadOnlyList<IDashboardTile>> GetPersonDashboardAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Tiles come back in stored Order, which SetPersonDashboardAsync writes in steps of
            // 100.
            var tiles = await dbContext.PersonDashboardTiles.Where(pdt => pdt.PersonId == personId).OrderBy(pdt => pdt.Order).Select(pdt => new { pdt.Id, pdt.StatusId, pdt.ViewId, pdt.Chart }).ToListAsync().ConfigureAwait(false);
            var dashboard = new List<IDashboardTile>();
            foreach (var tile in tiles)
            {
                // A tile with a chart becomes a chart tile; every other tile becomes a status
                // tile, even if both IDs are null.
                if (tile.Chart is ChartDefinition chart)
                    dashboard.Add(new DashboardChartTile(tile.Id, chart, tile.ViewId is Guid viewId ? new View(viewId) : null));
                else
                    dashboard.Add(new DashboardStatusTile(tile.Id, tile.StatusId is Guid statusId ? new Status(statusId) : null));
            }
            return dashboard;
        }
    }

    /// <inheritdoc/>
    public async ValueTask<Guid?> GetPersonSwitchViewAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Returns null when the person has no switch view; more than one row throws.
            return await dbContext.PersonSwitchViews.Where(psv => psv.PersonId == personId).Select(psv => (Guid?)psv.ViewId).SingleOrDefaultAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<IReadOnlyDictionary<Guid, bool>> GetPersonStatusAlertingAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // Only explicit settings are returned; an absent status means no override for this
            // person.
            return await dbContext.PersonStatusAlerting.Where(psa => psa.PersonId == personId).ToDictionaryAsync(psa => psa.StatusId, psa => psa.IsAlerting).ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<IReadOnlyDictionary<TimingFormulaKind, Guid>> GetPersonTimingFormulasAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // The null-forgiving operator assumes stored rows always have a formula ID;
            // SetPersonTimingFormulaAsync removes rows in place of storing null.
            return await dbContext.PersonTimingFormulas.Where(pa => pa.PersonId == personId).ToDictionaryAsync(pa => pa.Kind, pa => pa.TimingFormulaId!.Value).ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask<IReadOnlyDictionary<Guid, bool>> GetPersonViewAlertingAsync(Guid personId)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            return await dbContext.PersonViewAlerting.Where(pva => pva.PersonId == personId).ToDictionaryAsync(pva => pva.ViewId, pva => pva.IsAlerting).ConfigureAwait(false);
        }
    }
}
