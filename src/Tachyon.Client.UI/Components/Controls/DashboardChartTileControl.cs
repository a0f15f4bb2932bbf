/*
 * Shows one saved chart tile as a dashboard card, drawing the chart through a ChartSurface and
 * offering CSV export, removal, and a jump to the view the chart came from. The export reads the
 * surface's current chart, writes its CSV into memory and hands a copy of the bytes to the file
 * saver, showing a dialog on failure. Removal and opening the view are passed up through the
 * Remove and ShowPerspective callbacks. SetParametersAsync skips the base lifecycle when the
 * session, perspective and tile are unchanged.
 */
using System.IO;
using Epiforge.Extensions.Blazor;
using Epiforge.Extensions.Expressions.Observable.Query;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

/// <summary>One chart on the dashboard: a card wrapping the chart the saved definition holds, with a header gathering the excluded-result count and the parent-view action above the chart, and a menu behind it: exporting the result as CSV, or removing the chart from the dashboard; the parent-view action opens the view the chart was charted from.</summary>
public partial class DashboardChartTileControl : ReactiveComponentBase {
  bool areParametersSet;
  int excludedCount;
  [Parameter] public IClientSession ClientSession {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }
  /// <summary>
  /// True only while the CSV is being written; the finally block resets it whether writing succeeds
  /// or fails.
  /// </summary>
  bool isExportingCsv;
  IViewPerspective? openedPerspective;
  IObservableCollectionQuery<IViewParameter>? parameters;
  [Parameter] public IViewPerspective Perspective {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }
  [Parameter] public EventCallback<IDashboardTile> Remove { get; set; }
  [Parameter] public EventCallback<IViewPerspective> ShowPerspective { get; set; }
  [Parameter] public DashboardChartTile Tile {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }
  ChartSurface? surface;

  [Inject] IDialogService DialogService { get; set; } = null!;

  [Inject] IAppFileSaver FileSaver { get; set; } = null!;

  /// <summary>
  /// Needs the surface to hold an open chart. A writing failure shows the failure dialog and
  /// returns before anything is saved.
  /// </summary>
  async Task HandleExportCsvOnClickAsync() {
    const string exportCsvFailureTitle = "Unable to Save CSV";
    var perspective = Perspective;
    using (var memory = new MemoryStream())
    using (var writer = new StreamWriter(memory)) {
      try {
        isExportingCsv = true;
        await surface!.Chart!.WriteCsvAsync(writer).ConfigureAwait(true);
        await writer.FlushAsync().ConfigureAwait(true);
      } catch (Exception) {
        await DialogService.ShowMessageBox(exportCsvFailureTitle, $"An unexpected failure occurred while exporting the results of the view \"{perspective}.\"");
        return;
      } finally {
        isExportingCsv = false;
      }
      // A fresh stream over a copy of the bytes starts at position zero and does not depend on the
      // writer's stream, which is disposed when the using block ends.
      var result = await FileSaver.SaveAsync("view.csv", new MemoryStream(memory.ToArray())).ConfigureAwait(true);
      switch (result) {
        // A cancelled save shows nothing; only a failure the person did not cancel shows the
        // dialog.
        case { IsSuccessful: false, IsCancelled: false }:
          await DialogService.ShowMessageBox(exportCsvFailureTitle, $"An unexpected failure occurred while exporting the results of the view \"{perspective}.\"");
          break;
      }
    }
  }

  async Task HandleOpenInViewOnClickAsync() {
    // The first perspective whose view id matches the tile's is shown; when none matches, nothing
    // happens.
    if (ClientSession.ViewPerspectives.FirstOrDefault(perspective => perspective.View.Id == Tile.ViewId) is { } perspective)
      await ShowPerspective.InvokeAsync(perspective);
  }

  Task HandleRemoveOnClickAsync() {
    var tile = Tile;
    if (tile is null) return Task.CompletedTask;
    return Remove.InvokeAsync(tile);
  }

  /// <summary>
  /// Old values are snapshotted and the new ones applied; after the first set, an unchanged session
  /// and perspective (by reference) and tile (by Equals) skip the base lifecycle.
  /// </summary>
  public override Task SetParametersAsync(ParameterView parameters) {
    var clientSession = ClientSession;
    var perspective = Perspective;
    var tile = Tile;
    parameters.SetParameterProperties(this);
    if (areParametersSet && ReferenceEquals(ClientSession, clientSession) && ReferenceEquals(Perspective, perspective) && Equals(Tile, tile))
      return Task.CompletedTask;
    areParametersSet = true;
    return base.SetParametersAsync(parameters);
  }
}
