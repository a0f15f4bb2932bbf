/*
 * Keeps the person's ordered list of dashboard tiles and lets them add a status tile, remove a
 * tile or reorder tiles by dragging. Every change goes through ChangeTilesAsync, which under a
 * lock reads the session's current tiles, applies a change function and writes the result back
 * only when the sequence differs. After the first render the drag script is given a reference to
 * this component and the grid element, and it calls MoveTileAsync with positions in
 * lastShownTiles. Any failure to save is reported in a dialog instead of being thrown.
 */
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Statuses;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

/// <summary>The dashboard surface: rendering each tile in the person's chosen order, with the header's quick-add offering a status the person is not already tiled with.</summary>
public partial class DashboardControl : ReactiveComponentBase {
  bool areParametersSet;
  [Parameter] public IClientSession ClientSession {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }
  string? draggingElementId;
  Microsoft.JSInterop.DotNetObjectReference<DashboardControl>? draggingReference;
  ElementReference gridElement;
  [Parameter] public string? Height {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }
  [Parameter] public EventCallback<IViewPerspective> ShowPerspective { get; set; }
  /// <summary>
  /// The tiles as last shown; MoveTileAsync resolves the drag script's indices against this list.
  /// </summary>
  IReadOnlyList<(IDashboardTile Tile, IPersonStatus PersonStatus, IViewPerspective Perspective)>? lastShownTiles;
  readonly AsyncLock tilesLock = new();
  [Inject] IJSRuntime JSRuntime { get; set; } = null!;

  [Inject] IDialogService DialogService { get; set; } = null!;

  /// <summary>
  /// Tiles are read inside the lock, so a second change sees the first one's result. Returning an
  /// equal sequence skips the write entirely.
  /// </summary>
  async Task ChangeTilesAsync(string failureTitle, Func<IReadOnlyList<IDashboardTile>, IReadOnlyList<IDashboardTile>> change) {
    var clientSession = ClientSession;
    using (await tilesLock.LockAsync()) {
      var currentTiles = clientSession.DashboardTiles.ToList();
      var changedTiles = change(currentTiles);
      try {
        if (!currentTiles.SequenceEqual(changedTiles))
          await clientSession.SetDashboardTilesAsync(changedTiles);
      } catch (Exception) {
        await DialogService.ShowMessageBox(failureTitle, "An unexpected failure occurred while changing the dashboard.");
      }
    }
  }

  Task HandleAddStatusOnClickAsync(IPersonStatus personStatus) {
    // A status that already has a tile gives the list back unchanged, so nothing is written.
    return ChangeTilesAsync("Unable to Add Status", tiles => tiles.OfType<DashboardStatusTile>().Any(tile => tile.StatusId == personStatus.Status.Id)
      ? tiles
      : [.. tiles, new DashboardStatusTile(Guid.NewGuid(), personStatus.Status.Id)]);
  }

  Task HandleRemoveAsync(IDashboardTile tile) {
    // A tile that is no longer present leaves the list unchanged.
    return ChangeTilesAsync("Unable to Remove from Dashboard", tiles => tiles.Any(shownTile => shownTile == tile)
      ? [.. tiles.Where(shownTile => shownTile != tile)]
      : tiles);
  }

  [JSInvokable]
  public Task MoveTileAsync(int fromIndex, int toIndex) {
    var tiles = lastShownTiles;
    // Out-of-range or identical indices are ignored.
    if (fromIndex < 0 || fromIndex >= tiles.Count || toIndex < 0 || toIndex >= tiles.Count || fromIndex == toIndex) return Task.CompletedTask;
    // Indices are turned into tiles before locking, so the move follows the tiles even if the list
    // changed in the meantime.
    var movingTile = tiles[fromIndex].Tile;
    var targetTile = tiles[toIndex].Tile;
    return ChangeTilesAsync("Unable to Move Tile", tiles => {
      var changed = tiles.ToList();
      var movingIndex = changed.FindIndex(tile => tile == movingTile);
      var targetIndex = changed.FindIndex(tile => tile == targetTile);
      if (movingIndex < 0 || targetIndex < 0 || movingIndex == targetIndex) return tiles;
      // Both indices are found before removal. With [A, B, C], moving A to C's place gives [B, C]
      // and then [B, C, A]; moving C to A's place gives [A, B] and then [C, A, B].
      changed.RemoveAt(movingIndex);
      changed.Insert(targetIndex, movingTile);
      return changed;
    });
  }

  protected override async Task OnAfterRenderAsync(bool firstRender) {
    await base.OnAfterRenderAsync(firstRender);
    // The drag script is set up once, after the first render, when gridElement refers to the
    // rendered element.
    if (!firstRender)
      return;
    var draggingReference = Microsoft.JSInterop.DotNetObjectReference.Create(this);
    this.draggingReference = draggingReference;
    var gridElement = this.gridElement;
    await JSRuntime.InvokeVoidAsync("tachyonDashboardDrag.initialize", draggingReference, gridElement);
  }

  /// <summary>
  /// Height is compared as a string value and the session by reference; when both are unchanged
  /// after the first set, the base lifecycle is skipped.
  /// </summary>
  public override Task SetParametersAsync(ParameterView parameters) {
    var clientSession = ClientSession;
    var height = Height;
    parameters.SetParameterProperties(this);
    if (areParametersSet && ReferenceEquals(ClientSession, clientSession) && Height == height)
      return Task.CompletedTask;
    areParametersSet = true;
    return base.SetParametersAsync(parameters);
  }
}
