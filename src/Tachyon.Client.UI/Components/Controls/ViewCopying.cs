/*
 * Copies the chosen rows of a view perspective to the clipboard as tab-separated text, with or
 * without the header line, and warns about rows that were left out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

static class ViewCopying
{
    public static async Task CopyAsync(IAppClipboard clipboard, IDialogService dialogService, ISuperSnacks superSnacks, IViewPerspective perspective, IReadOnlyCollection<Guid> entityIds, bool includeHeaders)
    {
        var snapshot = await perspective.GetSnapshotAsync(entityIds);

        try
        {
            var text = ViewTsv.Write(snapshot);
            // The header line is the first line of the text; without headers it is left out.
            await clipboard.SetTextAsync(includeHeaders ? text : text[(text.IndexOf('\n') + 1)..]);
        }
        catch
        {
            // Any failure while writing or setting the text is reported with this clipboard limit
            // message.
            await dialogService.ShowMessageBox(new MessageBoxOptions()
            {
                Message = $"Copying the selected rows with headers exceeds the browser's clipboard limit and requires a desktop client. Turn off \u201CInclude Headers\u201D in Settings and try copying again.",
            });
            return;
        }

        // Only a positive shortfall is reported: 10 requested ids and 8 snapshot rows give 2 rows
        // not copied.
        if (entityIds.Count - snapshot.Rows.Count is > 0 and var excludedCount)
            superSnacks.OfferRefreshments(new($"{excludedCount:N0} rows could not be copied. Add the \u201CEntity Id\u201D column to view to see which."), Severity.Warning);
    }
}
