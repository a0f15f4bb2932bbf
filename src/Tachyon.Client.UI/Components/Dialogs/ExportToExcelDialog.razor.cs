using System.IO;
using System.Runtime.CompilerServices;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Lets the user choose which perspectives of the current workspace to export to an Excel workbook, and then exports them and saves the workbook to the
/// local device.
/// </summary>
public partial class ExportToExcelDialog : ReactiveComponentBase
{
    private bool isExporting;
    private readonly HashSet<IViewPerspective> selectedPerspectives = [];

    private bool CanExport =>
        selectedPerspectives.Count > 0;

    /// <summary>
    /// The client session whose workspace is being exported.
    /// </summary>
    [Parameter]
    public required IClientSession ClientSession { get; set; }

    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// The presented name of the workspace being exported.
    /// </summary>
    [Parameter]
    public required string WorkspaceName { get; set; }

    /// <summary>
    /// Exports the chosen perspectives and closes only when the file is
    /// actually saved; any failure is shown in an error dialog.
    /// </summary>
    private async Task HandleExportOnClickAsync()
    {
        isExporting = true;
        try
        {
            using var workbook = new MemoryStream();
            // Materialized so the sheet enumeration works over a fixed list even if view
            // controllers change during export.
            var views = ClientSession.ViewPerspectives
                .Where(selectedPerspectives.Contains)
                .Select(viewPerspective => (ViewName: viewPerspective.View.Name, Perspective: viewPerspective))
                .ToList()
                .AsReadOnly();
            // Run on the thread pool so writing the workbook does not block the UI; no
            // cancellation is wired in.
            await Task.Run(() => Tachyon.Services.Views.ViewXlsx.WriteAsync(workbook, GetSheetsAsync(views, CancellationToken.None), TimeZoneInfo.Local, CancellationToken.None));
            workbook.Position = 0;
            var result = await FileSaver.SaveAsync($"{WorkspaceName}.xlsx", workbook);
            // A cancelled or failed save leaves the dialog open so the user can retry.
            if (result is { IsSuccessful: true, IsCancelled: false })
            {
                MudDialog!.Close(DialogResult.Ok(true));
            }
        }
        catch (Exception ex)
        {
            await DialogService.ShowErrorDialogAsync("Error exporting to Excel", ex.Message);
        }
        finally
        {
            isExporting = false;
        }
    }

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IAppFileSaver FileSaver { get; set; } = null!;

    /// <summary>
    /// Yields one sheet per perspective, snapshotting each lazily as the writer asks for it, so
    /// only one snapshot is in flight at a time.
    /// </summary>
    private static async IAsyncEnumerable<ViewXlsxSheet> GetSheetsAsync(IReadOnlyList<(string ViewName, IViewPerspective Perspective)> views, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        foreach (var (viewName, perspective) in views)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var viewPerspectiveSnapshot = await perspective.GetSnapshotAsync(await perspective.GetEntityIdsAsync());
            cancellationToken.ThrowIfCancellationRequested();
            yield return new ViewXlsxSheet(viewName, viewPerspectiveSnapshot);
        }
    }

    private sealed record Row
    {
        public required string Name { get; init; }
        public required int Depth { get; init; }
        public required IReadOnlyList<IViewPerspective> Perspectives { get; init; }
        public required IViewPerspective Perspective { get; init; }
    }
}
