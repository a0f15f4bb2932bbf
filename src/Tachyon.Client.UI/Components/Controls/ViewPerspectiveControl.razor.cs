using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Nito.AsyncEx;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Actions;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;
using Epiforge.Extensions.Blazor;
using Epiforge.Extensions.Expressions.Observable.Query;

namespace Tachyon.Client.Components.Controls;

/// <summary>
/// Renders the current structured view of a session and its interactive options.
/// </summary>
public partial class ViewPerspectiveControl : ReactiveComponentBase
{
    /// <summary>
    /// Both sets are static, so a chart's shown and expanded state is shared by every instance of
    /// this control in the process and is keyed by perspective metadata ID.
    /// </summary>
    static readonly HashSet<Guid> chartExpandedPerspectiveIds = [];
    static readonly HashSet<Guid> chartShownPerspectiveIds = [];

    /// <summary>
    /// Gets or sets the client session that supplies filters and actions.
    /// </summary>
    [Parameter]
    public IClientSession? ClientSession { get; set; }

    /// <summary>
    /// Gets or sets an optional height for the entries table.
    /// </summary>
    [Parameter]
    public string? Height { get; set; }

    /// <summary>
    /// Gets or sets the loaded perspective to display.
    /// </summary>
    [Parameter]
    public IViewPerspective? Perspective { get; set; }

    /// <summary>
    /// Gets or sets a callback invoked when the viewer opens another perspective.
    /// </summary>
    [Parameter]
    public EventCallback<IViewPerspective> ShowPerspective { get; set; }

    [Inject]
    ISuperSnacks SuperSnacks { get; set; } = default!;

    [Inject]
    IJSRuntime JSRuntime { get; set; } = default!;

    [Inject]
    IDialogService DialogService { get; set; } = default!;

    [Inject]
    IBlazorFramework BlazorFramework { get; set; } = default!;

    [Inject]
    IAppFileSaver FileSaver { get; set; } = default!;

    [Inject]
    IAppClipboard Clipboard { get; set; } = default!;

    MudMenu? actionsMenu;
    bool areParametersSet;
    DotNetObjectReference<ViewPerspectiveControl>? columnHeaderDraggingReference;
    MudMenu? columnHeaderMenu;
    IViewColumn? columnHeaderMenuColumn;
    ElementReference entriesContainer;
    MudMenu? entriesMenu;
    MudTable<IViewEntry>? entriesTable;
    IViewEntryValue? example;
    IViewColumn? exampleColumn;
    IReadOnlyList<ViewEditorExampleFilter>? exampleFilters;
    IReadOnlyList<(IViewParameter Parameter, IViewEntryValue Value, string Text)>? exampleParameterValues;
    bool isChangingAlerting;
    bool isChangingTiming;
    bool isColumnHeaderMenuOpen;
    bool isEntriesReloadRequested;
    bool isExportingCsv;
    bool isInvokingAction;
    bool isMerging;
    bool isReloadingEntries;
    bool multiSelection;
    IClientSession? openedClientSession;
    IViewPerspective? openedPerspective;
    IViewPerspectivePager? pager;
    readonly AsyncLock pagerLock = new();
    IObservableCollectionQuery<IViewParameter>? parameters;
    IViewEntry? selectedEntry;
    HashSet<IViewEntry>? selectedEntries;
    HashSet<Guid>? selectedEntityIds;
    IReadOnlyList<(IViewPerspective Perspective, IViewParameter Parameter, string Text)>? showTargets;
    IReadOnlyList<IViewPerspective>? showTargetsLettingViewersChoose;

    /// <summary>
    /// Gets a value indicating whether selected entries can be deleted.
    /// </summary>
    bool CanDeleteSelected
        => ClientSession is not null && Scope is not null
        && SelectedEntityIds.Count is > 0;

    /// <summary>
    /// Gets a value indicating whether the cursor is selecting anything.
    /// </summary>
    bool HasSelection
        => SelectedEntityIds.Count > 0;

    /// <summary>
    /// Gets a value indicating whether the perspective chart is expanded by default.
    /// </summary>
    bool IsChartExpanded
        =>
            Perspective != null &&
            chartExpandedPerspectiveIds.Contains(Perspective.Id);

    /// <summary>
    /// Gets a value indicating whether the perspective chart should initially be shown.
    /// </summary>
    bool IsChartShown
        => Perspective is not null
        && chartShownPerspectiveIds.Contains(Perspective.Id);

    /// <summary>
    /// Gets or sets a value indicating whether multiple entries can be selected.
    /// </summary>
    bool MultiSelection
    {
        get => multiSelection;
        set
        {
            if (multiSelection == value)
                return;
            multiSelection = value;

            // Switching the mode resets both sets: they are created empty when entering
            // multi-selection and set to null when leaving it. Setting the same value keeps the
            // current selection.
            selectedEntries = multiSelection ? [] : null;
            selectedEntityIds = multiSelection ? [] : null;
        }
    }

    /// <summary>
    /// Gets the selected client-created entry identifiers.
    /// </summary>
    IReadOnlyList<Guid> SelectedEntityIds
    {
        get
        {
            // In multi-selection the IDs are returned as a copy, so callers can enumerate the
            // result while the set keeps changing.
            if (multiSelection)
                return (selectedEntityIds ??= []).ToList();
            // In single selection, an entry without an identifier yields an empty list, so delete,
            // merge and edit are disabled for it.
            if (selectedEntry?.EntityId is Guid entityId)
                return [entityId];
            return [];
        }
    }

    /// <summary>
    /// Gets or sets the single selected entry.
    /// </summary>
    IViewEntry? SelectedEntry
    {
        get => selectedEntry;
        set
        {
            selectedEntry = value;
            // In multi-selection every newly selected entry's identifier is added to the set.
            // Assigning null or an entry without an identifier leaves the set unchanged.
            if (multiSelection && selectedEntry?.EntityId is Guid entityId)
            {
                selectedEntityIds!.Add(entityId);
                selectedEntries!.Add(selectedEntry);
            }
        }
    }

    /// <summary>
    /// Copies selected cell content.
    /// </summary>
    /// <param name="includeHeaders">Whether to include labelled column headers with values.</param>
    [JSInvokable]
    public Task CopyShortcutAsync(bool includeHeaders)
        => CopySelectedAsync(includeHeaders);

    /// <summary>
    /// Copies selected rows to the clipboard.
    /// </summary>
    /// <param name="includeHeaders">Whether to include headers as the first row.</param>
    async Task CopySelectedAsync(bool includeHeaders)
    {
        if (Perspective is { } perspective && HasSelection)
            await ViewCopying.CopyAsync(Clipboard, DialogService, SuperSnacks, perspective, SelectedEntityIds, includeHeaders);
    }

    /// <summary>
    /// Deletes selected client-created entries.
    /// </summary>
    [JSInvokable]
    public Task DeleteSelectedShortcutAsync()
    {
        if (!CanDeleteSelected)
            return Task.CompletedTask;
        return HandleDeleteSelectedOnClickAsync();
    }

    /// <summary>
    /// Finds the clicked entry from a mouse event.
    /// </summary>
    /// <param name="e">The mouse event arguments.</param>
    async Task<IViewEntry?> FindEntryAsync(MouseEventArgs e)
    {
        IViewEntry? entry = null;

        var entityId = await JSRuntime.InvokeAsync<Guid?>("Tachyon.Views.findEntry", entriesContainer, e.ClientX, e.ClientY);
        if (entityId is not null)
        {
            // In multi-selection the entry is looked up among the selected entries.
            // SingleOrDefault throws if two selected items share the same identifier.
            if (multiSelection)
                entry = selectedEntries?.SingleOrDefault(_ => _?.EntityId == entityId);
            else if (selectedEntry is not null && selectedEntry.EntityId == entityId)
                entry = selectedEntry;
        }

        return entry;
    }

    /// <summary>
    /// Handles adding a column.
    /// </summary>
    async Task HandleAddColumnOnClickAsync()
    {
        var perspective = Perspective;
        if (perspective is null)
            return;
        await DialogService.ShowAddViewColumnDialogAsync(BlazorFramework, ClientSession!, perspective.View.Id);
    }

    /// <summary>
    /// Handles changing perspective alerting state.
    /// </summary>
    async Task HandleAlertingOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        // These flags drop re-entrant clicks while a change is still awaiting. The finally block
        // clears the flag even when the change throws.
        if (isChangingAlerting || clientSession is null || perspective is null)
            return;
        try
        {
            isChangingAlerting = true;
            await perspective.SetAlertingAsync(!perspective.IsAlerting);
        }
        finally
        {
            isChangingAlerting = false;
        }
    }

    /// <summary>
    /// Handles changing perspective timing state.
    /// </summary>
    async Task HandleChangeTimingOnClickAsync()
    {
        var clientSession = ClientSession;
        var entry = selectedEntry;
        if (isChangingTiming || clientSession is null || Scope is not { } scope || entry is null)
            return;
        try
        {
            isChangingTiming = true;
            // The time slice being timed is given to the selected entry.
            await clientSession.ChangeTimingAsync(scope, entry.EntityId);
        }
        finally
        {
            isChangingTiming = false;
        }
    }

    /// <summary>
    /// Handles column header click.
    /// </summary>
    /// <param name="column">The clicked column.</param>
    async Task HandleColumnHeaderOnClickAsync(IViewColumn column)
    {
        columnHeaderMenuColumn = column;
        await (columnHeaderMenu?.OpenMenuAsync(EventArgs.Empty) ?? Task.CompletedTask);
    }

    /// <summary>
    /// Handles deleting a column.
    /// </summary>
    async Task HandleDeleteColumnOnClickAsync()
    {
        var perspective = Perspective;
        var column = columnHeaderMenuColumn;
        if (perspective is null || column is null)
            return;
        // The column leaves the view for every person, so the person confirms first.
        if (await DialogService.ShowMessageBox("Delete Column", $"Delete the column “{column.Name}” from “{perspective.View.Name}”?", yesText: "Delete", cancelText: "Cancel") is not true)
            return;

        await perspective.View.DeleteColumnAsync(column.Id);
    }

    /// <summary>
    /// Orders the entries by the column the header menu is open for.
    /// </summary>
    async Task HandleOrderOnClickAsync(bool descending)
    {
        if (Perspective is { } perspective && columnHeaderMenuColumn is { } column)
            await perspective.UpdateOrderingAsync(column.Display, descending);
    }

    /// <summary>
    /// Handles deleting selected client-created entries.
    /// </summary>
    async Task HandleDeleteSelectedOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        var scope = Scope;
        var entityIds = SelectedEntityIds;
        if (clientSession is null || scope is null || entityIds.Count == 0)
            return;
        string deleteText;
        // A count with the pluralised entry text, so three gives "Delete three entries".
        deleteText = $"Delete {"entry".ToQuantity(entityIds.Count, ShowQuantityAs.Words)}";
        // Nothing is deleted unless the user confirms. Entries reload even after a failure, so the
        // table reflects what was actually removed.
        if (await DialogService.ShowMessageBox(deleteText, $"{deleteText} from “{perspective!.View.Name}”?", yesText: "Delete", cancelText: "Cancel") is not true)
            return;
        try
        {
            await clientSession.DeleteEntitiesAsync(scope, entityIds);
            SuperSnacks.OfferRefreshments(new(deleteText), Severity.Success);
        }
        catch (Exception ex)
        {
            await DialogService.ShowErrorDialogAsync(deleteText, ex.Message);
        }
        finally
        {
            ReloadEntries();
        }
    }

    /// <summary>
    /// Handles context menu open for entries.
    /// </summary>
    /// <param name="e">The mouse event arguments.</param>
    async Task HandleEntriesContextMenuAsync(MouseEventArgs e)
    {
        // Right-clicks inside inputs, textareas and content-editable elements keep the browser's
        // own context menu.
        if (await JSRuntime.InvokeAsync<bool>("Tachyon.Views.isEditableAt", e.ClientX, e.ClientY))
            return;
        // If the right-click misses the selected entry, the selection is dropped entirely and the
        // entries menu stays closed.
        if (selectedEntry is null || await FindEntryAsync(e) is not IViewEntry)
        {
            multiSelection = false;
            selectedEntries = null;
            selectedEntry = null;
        }
        if (selectedEntry is null)
            return;

        FindShowTargets();
        await FindExampleAsync(selectedEntry, e);
        await (entriesMenu?.OpenMenuAsync(e) ?? Task.CompletedTask);
    }

    /// <summary>
    /// Handles an entry row click.
    /// </summary>
    /// <param name="e">The clicked row event arguments.</param>
    async Task HandleEntryClickAsync(TableRowClickEventArgs<IViewEntry> e)
    {
        // A plain click on a different row, outside multi-selection and without Shift, replaces
        // the single selection. Anything else, including clicking the same row again, switches to
        // multi-selection.
        if (selectedEntry is null || (e.Item != selectedEntry && !multiSelection && !e.MouseEventArgs.ShiftKey))
        {
            multiSelection = false;
            SelectedEntry = e.Item;
        }
        else
        {
            // Entering multi-selection keeps the entry selected so far.
            if (!multiSelection)
            {
                var previousEntry = selectedEntry;
                MultiSelection = true;
                SelectedEntry = previousEntry;
            }
            // Clicking an already selected row in multi-selection takes it out of the selection
            // instead of reselecting it.
            if (SelectedEntry == e.Item)
            {
                selectedEntityIds!.Remove(e.Item!.EntityId);
                selectedEntries!.Remove(e.Item);
                selectedEntry = null;
            }
            else
                SelectedEntry = e.Item;
        }
    }

    /// <summary>
    /// Handles exporting CSV.
    /// </summary>
    async Task HandleExportCsvOnClickAsync()
    {
        var perspective = Perspective;
        if (perspective is null)
            return;
        using var memoryStream = new MemoryStream();
        StreamWriter? streamWriter = null;
        try
        {
            // leaveOpen keeps the memory stream usable after the writer is disposed. The writer is
            // disposed before ToArray so every buffered byte is included. Clearing the variable
            // stops finally from disposing it a second time.
            streamWriter = new StreamWriter(memoryStream, Encoding.UTF8, leaveOpen: true);
            await perspective.WriteCsvAsync(streamWriter);
            await streamWriter.FlushAsync();
            await streamWriter.DisposeAsync();
            streamWriter = null;
            isExportingCsv = true;
            var viewName = Perspective?.View.Name;
            memoryStream.Position = 0;
            // The snack is shown only when the save succeeded.
            if (await FileSaver.SaveAsync(
                                    $"{viewName ?? "Tachyon View"}.csv",
                                    memoryStream) is AppFileSaveResult result
                && result.IsSuccessful)
                SuperSnacks.OfferRefreshments(new($"{(viewName is not null ? $"“{viewName}”" : "View")} has been exported to CSV."), Severity.Success);
        }
        finally
        {
            isExportingCsv = false;
            if (streamWriter is not null)
                await streamWriter.DisposeAsync();
        }
    }

    /// <summary>
    /// Transitions to the active timing state.
    /// </summary>
    async Task HandleStartTimingOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        var entry = selectedEntry;
        if (isChangingTiming || clientSession is null || perspective is null || entry is null || Scope is not { } scope)
            return;
        try
        {
            isChangingTiming = true;
            await clientSession.StartTimingAsync(scope, entry.EntityId);
        }
        finally
        {
            isChangingTiming = false;
        }
    }

    /// <summary>
    /// Transitions to the timing inactive state.
    /// </summary>
    async Task HandleStopTimingOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        if (isChangingTiming || clientSession is null || perspective is null)
            return;
        try
        {
            isChangingTiming = true;
            await clientSession.StopTimingAsync();
        }
        finally
        {
            isChangingTiming = false;
        }
    }

    /// <summary>
    /// Reloads entries for the current page.
    /// </summary>
    /// <param name="state">The table state including page and sort state.</param>
    /// <param name="cancellationToken">A token that cancels the asynchronous operation.</param>
    async Task<TableData<IViewEntry>> LoadEntriesAsync(TableState? state, CancellationToken cancellationToken)
    {
        var perspective = Perspective;
        if (perspective is not null)
        {
            // The lock serialises page loads, so only one pager is created and swapped at a time.
            // Without it, overlapping table requests could both dispose the same old pager or
            // leave a newer pager replaced by an older one.
            using var releaser = await pagerLock.LockAsync(cancellationToken);
            // The page is zero-based, so page 2 of size 50 starts at 100. With no table
            // state it starts at 0 with 100 entries.
            var pagination = new ViewPerspectivePagerPagination(state?.PageSize ?? 100, state?.Page ?? 0);
            isEntriesReloadRequested = false;
            isReloadingEntries = true;
            try
            {
                // The perspective's pager is kept and moved to the page asked for.
                if (pager?.Perspective == perspective)
                    await pager.SetPaginationAsync(pagination);
                else
                {
                    var newPager = await ClientSession!.OpenViewPerspectivePagerForDisplayAsync(perspective, pagination);
                    // The previous pager is disposed only after the new one exists, which means entries
                    // stay available if creating the new pager throws.
                    ClosePager();
                    pager = newPager;
                    // Entries that change elsewhere load the page again.
                    entriesObservation = pager.ObserveEntries(_ => { if (!isReloadingEntries) InvokeAsync(ReloadEntries).Forget(); });
                }
            }
            finally
            {
                isReloadingEntries = false;
            }
        }
        // The total comes from the perspective and the items from the pager. When there is no
        // perspective, an empty page with zero items is returned.
        return new()
        {
            TotalItems = Perspective?.EntityCount ?? 0,
            Items = Perspective is not null && pager is not null ? [.. pager.Entries] : []
        };
    }

    /// <summary>
    /// Moves a column during header drag.
    /// </summary>
    /// <param name="fromIndex">The source column index.</param>
    /// <param name="toIndex">The target column index.</param>
    [JSInvokable]
    public async Task MoveColumnAsync(int fromIndex, int toIndex)
    {
        var perspective = Perspective;
        // fromIndex must be a valid column index, otherwise ElementAt throws.
        if (perspective is null)
            return;
        await perspective.MoveColumnAsync(perspective.OrderedColumns.ElementAt(fromIndex), toIndex);
    }

    /// <summary>
    /// Handles post render changes.
    /// </summary>
    /// <param name="firstRender">Indicates the first render pass.</param>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // A single reference serves both the column-drag and the keyboard-shortcut
            // registrations, so the script calls back into MoveColumnAsync and the JSInvokable
            // shortcut methods on this instance.
            columnHeaderDraggingReference = DotNetObjectReference.Create(this);
            var jsRuntime = JSRuntime;
            await jsRuntime.InvokeVoidAsync("Tachyon.Views.registerColumnHeaderDragging", columnHeaderDraggingReference!);
            await jsRuntime.InvokeVoidAsync("Tachyon.Views.registerShortcuts", columnHeaderDraggingReference!);
        }

        // The perspective and client session are opened again after render, as well as in
        // OnParametersSetAsync. This catches any change that SetParametersAsync let through
        // without running the lifecycle.
        if (openedPerspective != Perspective)
            await OpenPerspectiveAsync();
        if (openedClientSession != ClientSession)
            await OpenClientSessionAsync();
    }

    /// <summary>
    /// Handles parameter updates by refreshing perspective metadata.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        if (openedPerspective != Perspective)
            await OpenPerspectiveAsync();
        if (openedClientSession != ClientSession)
            await OpenClientSessionAsync();
    }

    /// <summary>
    /// Removes entries that are no longer part of the perspective from the selection.
    /// </summary>
    async Task RemoveDepartedFromSelectionAsync()
    {
        if (Perspective is null)
            return;
        // Entries whose entity was deleted or left the perspective are removed.
        var perspectiveEntityIds = (await Perspective.GetEntityIdsAsync()).ToHashSet();
        selectedEntries?.RemoveWhere(_ => !perspectiveEntityIds.Contains(_.EntityId));
        selectedEntityIds?.IntersectWith(perspectiveEntityIds);
        if (selectedEntry is not null && !perspectiveEntityIds.Contains(selectedEntry.EntityId))
            selectedEntry = null;
    }

    /// <summary>
    /// Selects all current client-created entries.
    /// </summary>
    [JSInvokable]
    public async Task SelectAllAsync()
    {
        var perspective = Perspective;
        if (perspective is null)
            return;
        // The single selection is cleared first. Otherwise the setter would add it again, and the
        // set is rebuilt from every entity ID in the scope anyway.
        if (!multiSelection)
            SelectedEntry = null;
        MultiSelection = true;
        selectedEntityIds!.Clear();
        selectedEntityIds.UnionWith(await perspective.GetEntityIdsAsync());
    }

    /// <summary>
    /// Applies incoming parameters, skipping the render when none of them changed.
    /// </summary>
    /// <param name="parameters">The incoming parameters.</param>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        var clientSession = ClientSession;
        var height = Height;
        var perspective = Perspective;
        parameters.SetParameterProperties(this);
        // The parameter values are captured before SetParameterProperties overwrites them, so the
        // comparison here is old against new. When nothing changed after the first set, the base
        // call is skipped, and with it OnParametersSetAsync and the re-render that would follow.
        if (areParametersSet && ClientSession == clientSession && Height == height && Perspective == perspective)
            return Task.CompletedTask;
        // Until this flag is set, the first call always reaches the base implementation, even if
        // every parameter still holds its default.
        areParametersSet = true;
        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Gets the entity scope of the perspective's view: user and selection views have one.
    /// </summary>
    IEntityScope? Scope => Perspective?.View.Kind.Match(user => user.EntityScope, selection => selection.EntityScope, _ => null, _ => (IEntityScope?)null);

    IDisposable? entriesObservation;

    /// <summary>
    /// Lets go of the pager and its observation.
    /// </summary>
    void ClosePager()
    {
        entriesObservation?.Dispose();
        entriesObservation = null;
        pager?.Dispose();
        pager = null;
    }

    /// <summary>
    /// Follows the session shown, so timing buttons follow what is timed.
    /// </summary>
    Task OpenClientSessionAsync()
    {
        Watch(ClientSession, out openedClientSession);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Opens the perspective shown: its parameters, a cleared selection, and its entries from a new pager.
    /// </summary>
    async Task OpenPerspectiveAsync()
    {
        if (openedPerspective is not null)
            openedPerspective.PropertyChanged -= HandlePerspectivePropertyChanged;
        parameters?.Dispose();
        parameters = null;
        MultiSelection = false;
        selectedEntry = null;
        openedPerspective = Perspective;
        if (openedPerspective is null)
            return;
        openedPerspective.PropertyChanged += HandlePerspectivePropertyChanged;
        await openedPerspective.Initialization;
        Watch(openedPerspective.View.ObserveParametersOrderedByName(), out parameters);
        Watch(openedPerspective.OrderedColumns, out _);
        ReloadEntries();
    }

    /// <summary>
    /// A change of the perspective's entry count, columns or ordering loads the page again.
    /// </summary>
    void HandlePerspectivePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) =>
        InvokeAsync(async () =>
        {
            await RemoveDepartedFromSelectionAsync();
            ReloadEntries();
        }).Forget();

    /// <summary>
    /// Loads the current page again.
    /// </summary>
    void ReloadEntries()
    {
        isEntriesReloadRequested = true;
        entriesTable?.ReloadServerData().Forget();
        StateHasChanged();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (openedPerspective is not null)
                openedPerspective.PropertyChanged -= HandlePerspectivePropertyChanged;
            parameters?.Dispose();
            ClosePager();
            columnHeaderDraggingReference?.Dispose();
        }
        base.Dispose(disposing);
    }
}
