/*
 * Writes view settings that are stored per person or per view. SetUserViewParameterValueAsync
 * checks the view and the person's perspective, then updates, removes or adds one parameter value
 * row and saves. SetViewIsAlertingByDefaultAsync changes the alerting flag with a single bulk
 * update and loads nothing.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask SetUserViewParameterValueAsync(Guid viewId, Guid perspectivePersonId, Guid parameterId, IViewEntryValue? value)
    {
        // The lookups and the write share this one context, so they share one change tracker and
        // one SaveChanges.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            // View and perspective must both exist before a value is stored.
            if (await dbContext.Views.GetByIdAsync(viewId).ConfigureAwait(false) is not SqliteView view)
                throw new SqliteException($"Could not find {nameof(View)} with ID {viewId} in the workspace.", 19);
            // A view with no perspective for this person throws, so the perspective must already
            // exist, as made by CreateViewPerspectiveAsync.
            if (await dbContext.ViewPerspectives.FirstOrDefaultAsync(perspective => perspective.ViewId == viewId && perspective.PersonId == perspectivePersonId).ConfigureAwait(false) is not SqliteViewPerspective perspective)
                throw new SqliteException($"Could not find {nameof(ViewPerspective)} for View with ID {viewId} and {nameof(Person)} with ID {perspectivePersonId}", 19);
            // The lookup matches on the view's perspective for the person, and the parameter.
            if (await dbContext.ViewParameterValues.FirstOrDefaultAsync(value => value.PerspectiveId == perspective.Id && value.ParameterId == parameterId).ConfigureAwait(false) is SqliteViewParameterValue parameterValue)
            {
                // Null removes the stored value; otherwise the tracked row takes the new value.
                if (value is not null)
                    parameterValue.Value = value;
                else
                    _ = dbContext.ViewParameterValues.Remove(parameterValue);
            }
            else if (value is not null)
                _ = await dbContext.ViewParameterValues.AddAsync(new SqliteViewParameterValue { Perspective = perspective, Parameter = await dbContext.ViewParameters.GetByIdAsync(parameterId).ConfigureAwait(false), Value = value }).ConfigureAwait(false);
            // When the value is null and no row exists, nothing is tracked and SaveChanges writes
            // nothing.
            _ = await dbContext.SaveChangesAsync().ConfigureAwait(false);
        }
    }

    /// <inheritdoc/>
    public async ValueTask SetViewIsAlertingByDefaultAsync(Guid viewId, bool isAlertingByDefault)
    {
        // ExecuteUpdateAsync runs at once without SaveChanges. An unknown view ID updates no rows
        // and does not throw.
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
            _ = await dbContext.Views.Where(view => view.Id == viewId).ExecuteUpdateAsync(setters => setters.SetProperty(view => view.IsAlertingByDefault, isAlertingByDefault)).ConfigureAwait(false);
    }
}
