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
    /// Exports every perspective of every perspective-capable view and closes only when the file is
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
            var views = ClientSession.ViewManager.ViewControllers
                .OfType<IViewPerspectiveController>()
                .SelectMany(viewController => viewController.ViewPerspectives, (viewController, viewPerspective) => (ViewName: viewController.PresentedName, Perspective: viewPerspective))
                .ToList()
                .AsReadOnly();
            // Run on the thread pool so writing the workbook does not block the UI; no
            // cancellation is wired in.
            await Task.Run(() => Tachyon.Services.Views.ViewXlsx.WriteAsync(workbook, GetSheetsAsync(views, CancellationToken.None), TimeZoneInfo.Local, CancellationToken.None));
            var result = await FileSaver.SaveFileAsync($"{WorkspaceName}.xlsx", [FileFilter.XlsxWorkbooks], workbook.ToArray());
            // A cancelled or failed save leaves the dialog open so the user can retry.
            if (result == AppFileSaveResult.Saved)
            {
                MudDialog!.Close();
            }
        }
        catch (Exception ex)
        {
            await DialogService.ShowErrorAsync("Error exporting to Excel", ex);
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
            var viewPerspectiveSnapshot = await perspective.TakeSnapshotAsync();
            cancellationToken.ThrowIfCancellationRequested();
            yield return new ViewXlsxSheet(viewName, ViewXlsx.FormatViewPerspectiveName(viewPerspectiveSnapshot.Perspective), viewPerspectiveSnapshot);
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
