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
using Tachyon.Services.Clients;
using Tachyon.Services.Editors;
using Tachyon.Services.Presets;
using Tachyon.Services.Presets.Parameters;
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
        => ClientSession?.CanDeleteEntities(Perspective?.Scope) == true
        && SelectedEntityIds.Count is > 0;

    /// <summary>
    /// Gets a value indicating whether the selected entries can be merged.
    /// </summary>
    bool CanMergeSelected
        => ClientSession?.CanMergeEntities(Perspective?.Scope) == true
        && SelectedEntityIds.Count is > 1;

    /// <summary>
    /// Gets a value indicating whether the cursor is selecting anything.
    /// </summary>
    bool HasSelection
        => SelectedEntityIds.Count > 1
        || (SelectedEntityIds.Count == 1 && SelectedEntityIds.Single() is var selectedEntityId
            && selectedEntityId != ClientSession?.Account.Identifier
            && selectedEntityId != ClientSession?.Client.Identifier);

    /// <summary>
    /// Gets a value indicating whether the perspective chart is expanded by default.
    /// </summary>
    bool IsChartExpanded
        =>
            Perspective?.ChartInstance != null &&
            Perspective.ChartInstance.ContextIsValid(ClientSession) &&
            chartExpandedPerspectiveIds.Contains(Perspective.Metadata.Id);

    /// <summary>
    /// Gets a value indicating whether the perspective chart should initially be shown.
    /// </summary>
    bool IsChartShown
        => Perspective?.ChartInstance is not null
        && (chartShownPerspectiveIds.Contains(Perspective.Metadata.Id) || Perspective.Chart.AutomaticallyShow == true)
        && Perspective.ChartInstance.ContextIsValid(ClientSession);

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
            if (selectedEntry?.Identifier is Guid entityId)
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
            if (multiSelection && selectedEntry?.Identifier is Guid entityId)
                selectedEntityIds!.Add(entityId);
        }
    }

    /// <summary>
    /// Adds a new client-created entry for the perspective.
    /// </summary>
    public Task CreateAsync()
        => HandleCreateOnClickAsync();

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
        var tabularContent = ClientSession?.GetBestTabularContent(SelectedEntry);
        await Clipboard.WriteTextAsync(tabularContent?.ToTabular(includeHeaders)
            ?? SelectedEntry?.ToJson(ClientSession, indented: true) ?? "");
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
    /// Edits the specified entities.
    /// </summary>
    async Task EditAsync(IReadOnlyList<Guid> entityIds)
    {
        var clientSession = ClientSession;
        var scope = Perspective?.Scope;
        if (clientSession is null || scope is null)
            return;
        var editedEntityIds = await clientSession.EditEntitiesAsync(scope, entityIds);
        if (editedEntityIds is null || editedEntityIds.Count == 0)
            return;
        ReloadEntries();
        await DialogService.ShowInformationDialogAsync(
            "Entities Edited",
            "Edited entities:\n"
                + string.Join("\n", entityIds
                    .Select(entityId => TachyonIdentifier.IsClient(entityId, out var scopeId, out var entityKindId, out var localIdentifier)
                        ? $"• {clientSession.GetEntityKindFullName(scopeId!.Value, entityKindId!.Value)} {localIdentifier}"
                        : $"• invalid ID {entityId}")));
    }

    /// <summary>
    /// Edits selected client-created entries.
    /// </summary>
    [JSInvokable]
    public Task EditSelectedShortcutAsync()
    {
        if (!HasSelection)
            return Task.CompletedTask;
        return HandleEditSelectedOnClickAsync();
    }

    /// <summary>
    /// Finds the clicked entry from a mouse event.
    /// </summary>
    /// <param name="e">The mouse event arguments.</param>
    async Task<IViewEntry?> FindEntryAsync(MouseEventArgs e)
    {
        IViewEntry? entry = null;

        var jsRuntime = JSRuntime;
        var entityId = await jsRuntime.InvokeAsync<Guid?>("Tachyon.Views.findEntry", e.GetEventPath(jsRuntime), e.ClientX, e.ClientY);
        if (entityId is not null)
        {
            // In multi-selection the entry is looked up among the grid's selected items.
            // SingleOrDefault throws if two selected items share the same identifier.
            if (multiSelection)
                entry = entriesTable?.IDataGrid().SelectedItems?.SingleOrDefault(_ => _?.Identifier == entityId);
            else if (selectedEntry is not null && selectedEntry.Identifier == entityId)
                entry = selectedEntry;
        }

        return entry;
    }

    /// <summary>
    /// Finds an example filter by mouse press inside the clicked entry.
    /// </summary>
    /// <param name="entry">The entry at the mouse press location.</param>
    /// <param name="e">The mouse event arguments.</param>
    async Task FindExampleAsync(IViewEntry entry, MouseEventArgs e)
    {
        var jsRuntime = JSRuntime;
        // If the entry has its own identifier, the first script lookup is skipped.
        var entityId = entry.Identifier ?? await jsRuntime.InvokeAsync<Guid?>("Tachyon.Views.findEntry", e.GetEventPath(jsRuntime), e.ClientX, e.ClientY);
        if (entityId is null)
            return;
        var columnId = await jsRuntime.InvokeAsync<Guid?>("Tachyon.Views.findColumn", e.GetEventPath(jsRuntime), e.ClientX, e.ClientY);
        var columns = Perspective!.Columns;
        // With exactly one column, that column is used no matter where the click landed. With more
        // columns, the column ID reported by the script must match a column's base entity kind ID
        // in "D" format.
        var column = columns.Count switch
        {
            0 => null,
            1 => columns.Single(),
            _ => columnId.HasValue
                ? columns.SingleOrDefault(_ => _.BaseEntityKindId == columnId.Value.ToString("D"))
                : null
        };
        if (column is null)
            return;
        var value = Perspective.GetEntryValue(entry, column);
        using var preset = await ClientSession!.GetBestPresetAsync(column);
        // When no preset exists, the text falls back in order: string, then object, then indented
        // JSON of the element.
        var text = preset is not null
            ? await preset.DescribeColumnValueAsync(column, value)
            : value.AsString()
            ?? value.AsObject()
            ?? value.AsJSElement().ToJsonString(new JsonSerializerOptions { WriteIndented = true });
        example = await column.CreateExampleFilterAsync(ClientSession, value, text);
        // The example column is updated only when a filter was actually created. A failed attempt
        // can still leave the previous column in place while the example becomes null.
        if (example is not null)
        {
            exampleColumn = column;
        }
    }

    /// <summary>
    /// Handles a clicked action in the toolbar.
    /// </summary>
    /// <param name="action">The action to run.</param>
    async Task HandleActionOnClickAsync(IAction action)
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        if (clientSession is null || perspective is null)
            return;
        var scopeText = await GetScopeTextAsync(clientSession, perspective.Scope);
        if (await RunActionAsync(new ActionWorkingConfirmation(clientSession, action), perspective) is ActionInvocationResult result)
            await clientSession.NotifyActionHasBeenInvokedAsync(result);
    }

    /// <summary>
    /// Handles adding a column.
    /// </summary>
    async Task HandleAddColumnOnClickAsync()
    {
        var perspective = Perspective;
        if (perspective is null)
            return;
        var parameters = await perspective.GetColumnParameterSetsAsync();
        foreach (var baseEntityKindId in await ClientSession!.SelectEntityAsync(perspective.Scope.BaseIdentifier, except: [.. perspective.Columns.Select(_ => _.BaseEntityKindId)]))
        {
            if (await perspective.CreateColumnAsync(baseEntityKindId, parameters) is IReadOnlyList<ISettable> settables)
            {
                settables = [
                    .. settables,
                    .. await perspective.External.GetColumnReferencedSettablesAsync(
                        parameters.Select(_ => (IParametersTransformer<string, ISettable>?)_.Settable.Transformer),
                        parameters.Any(_ => _.Settable.Values.Count > 1) ? [Constants.GetColumnKindId] : [])
                ];
                await perspective.RecordUserActionsAsync(settables);
            }
        }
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
            await perspective.SetIsAlertingAsync(!perspective.Metadata.IsAlerting);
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
        var metadata = Perspective?.Metadata;
        if (clientSession is null || metadata is null)
            return;
        try
        {
            isChangingTiming = true;
            // This acts as a toggle. If no start time is set, timing starts and the method returns
            // before the alarm is set again. Otherwise the running interval is added to Remains
            // and timing stops.
            if (metadata.StartTime is null)
            {
                metadata.StartTime = clientSession.SystemTime.CurrentInstant;
                metadata.EndTime = null;
                await clientSession.UserData.PutAsync(metadata);
                return;
            }
            else
            {
                // Remains only grows while timing is running. If an end time is already set, the
                // interval is not counted a second time.
                if (metadata.EndTime is null)
                    metadata.Remains = metadata.Remains.PlusAccurate(metadata.StartTime.Value, clientSession.SystemTime.CurrentInstant);
                metadata.StartTime = null;
                metadata.EndTime = clientSession.SystemTime.CurrentInstant;
                await clientSession.UserData.PutAsync(metadata);
            }
            await AlarmClock.TryToSetAlarmAsync(clientSession);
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
    /// Handles creating entries.
    /// </summary>
    async Task HandleCreateOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        if (clientSession is null || perspective is null)
            return;

        var baseEntityKindIds = await clientSession.SelectEntityAsync(perspective.Scope.BaseIdentifier);
        if (baseEntityKindIds is null || baseEntityKindIds.Count == 0)
            return;

        // The IDs created so far are passed to each later creation so it can see its predecessors.
        // If any creation returns null, the loop stops and the entities already created are not
        // edited.
        IReadOnlyList<Guid>? tachyonEntityIds = null;
        foreach (var baseEntityKindId in baseEntityKindIds)
        {
            if (await clientSession.CreateEntityAsync(perspective.Scope, baseEntityKindId, priorTachyonEntityIds: tachyonEntityIds) is not IReadOnlyList<Guid> newTachyonEntityId)
                return;

            if (baseEntityKindId.ToString("D") is string baseEntityKindIdString && clientSession.DescribeBaseIdentifier(baseEntityKindIdString) is (string entityKindName, _))
                SuperSnacks.Add($"Added new {entityKindName}", Severity.Success);

            ReloadEntries();

            // In single selection each new entity opens for editing at once. In multi-selection
            // all of them are edited together after the loop.
            if (!multiSelection)
                await EditAsync([.. newTachyonEntityId]);

            tachyonEntityIds = (tachyonEntityIds ?? [])
                .Concat(newTachyonEntityId)
                .ToArray();
        }

        if (multiSelection && tachyonEntityIds is not null && tachyonEntityIds.Count > 0)
            await EditAsync(tachyonEntityIds);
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
        // For a header column, the base identifier comes from the column at HeaderColumnIndex when
        // ColumnIndex is 0, and from the column just before it otherwise.
        Guid? columnHeader = column.HeaderColumnIndex is null
            ? column.BaseIdentifier
            : perspective.Columns.ElementAtOrDefault(default(int).Equals(column.ColumnIndex) ? column.HeaderColumnIndex.Value : column.ColumnIndex - 1)?.BaseIdentifier;
        var columns = await SelectColumnsAsync(column, columnHeader);
        if (columns is null || columns.Count == 0)
            return;

        await perspective.RecordUserActionsAsync(columns);
    }

    /// <summary>
    /// Handles deleting selected client-created entries.
    /// </summary>
    async Task HandleDeleteSelectedOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        var scope = perspective?.Scope;
        var entityIds = SelectedEntityIds;
        if (clientSession is null || scope is null || entityIds.Count == 0)
            return;
        string translation;
        // A single entity is described by name. More than one uses a count with the pluralised
        // scope text, so three gives "Delete three" plus the plural.
        if (entityIds.Count == 1)
            translation = $"Delete {clientSession.DescribeTachyonEntity(entityIds[0]).NounPhrase()}";
        else
        {
            var scopeText = await GetScopeTextAsync(clientSession, scope);
            translation = new[]
            {
                $"Delete",
                entityIds.Count.ToNumberText(),
                (entityIds.Count == 1 ? scopeText : scopeText.Pluralize())
            }.ToSeparatedWords();
        }
        // Nothing is deleted unless the user confirms. Entries reload even after a failure, so the
        // table reflects what was actually removed.
        if (!await DialogService.ShowMessageBoxAsync(translation, noText: "Cancel"))
            return;
        try
        {
            await clientSession.DeleteEntitiesAsync(scope, entityIds);
            SuperSnacks.Add(translation, Severity.Success);
        }
        catch (Exception ex)
        {
            await DialogService.ShowExceptionDialogAsync(clientSession, translation, ex, _ => { });
        }
        finally
        {
            ReloadEntries();
        }
    }

    /// <summary>
    /// Handles edit selected entries.
    /// </summary>
    Task HandleEditSelectedOnClickAsync()
        => EditAsync(SelectedEntityIds);

    /// <summary>
    /// Handles context menu open for entries.
    /// </summary>
    /// <param name="e">The mouse event arguments.</param>
    async Task HandleEntriesContextMenuAsync(MouseEventArgs e)
    {
        var element = e.GetEventPath(JSRuntime)?.FirstOrDefault();
        var tagName = element?.TagName;
        var contentEditable = element?.ContentEditable;
        // Right-clicks inside inputs, textareas and content-editable elements keep the browser's
        // own context menu. An empty contentEditable value counts as editable.
        if (tagName == "INPUT" || tagName == "TEXTAREA" || (contentEditable == "" || contentEditable == "true"))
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

        await (entriesMenu?.OpenMenuAsync(e) ?? Task.CompletedTask);
    }

    /// <summary>
    /// Handles an entry row click.
    /// </summary>
    /// <param name="e">The clicked row event arguments.</param>
    async Task HandleEntryClickAsync(TableRowClickEventArgs<IViewEntry> e)
    {
        var plainClick = e.MouseEventArgs.Button == 0 && !e.MouseEventArgs.ShiftKey && !e.MouseEventArgs.CtrlKey && !e.MouseEventArgs.AltKey;
        // When an alarm has triggered, only an unmodified left click on this perspective's own row
        // leaves for the task list.
        if (ClientSession?.AlarmState.State == AlarmState.Triggered && e.Item?.Perspective == Perspective && plainClick)
            ClientSession.Navigation.NavigateToTaskList(ActiveTaskPaneId, collapseAlertedTasks: true);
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
            if (!multiSelection)
                MultiSelection = true;
            // Clicking an already selected row in multi-selection clears the table's selected item
            // instead of reselecting it.
            if (SelectedEntry == e.Item)
            {
                await entriesTable!.SetSelectedItemAsync(null);
            }
            else
                SelectedEntry = e.Item;
        }

        // Only a left-button click looks for an example filter under the pointer.
        if (e.MouseEventArgs.Button == 0)
            await FindExampleAsync(e.Item!, e.MouseEventArgs);
    }

    /// <summary>
    /// Handles selecting an example parameter value.
    /// </summary>
    /// <param name="parameter">The originating parameter.</param>
    /// <param name="value">The selected option value.</param>
    async Task HandleExampleParameterOnClickAsync(IViewParameter parameter, IViewEntryValue value)
    {
        using var documentExample = await parameter.OpenEditorSessionAsync();
        await value.SetValueAsync(parameter.Content, parameter.Column!, parameter.Context!);
        if (documentExample!.Settables().ToArray() is [Settable presetParameter])
        {
            if (exampleFilters is not null)
            {
                // Exactly one example filter must match the parameter's type, otherwise Single
                // throws.
                var filter = exampleFilters.Single(_ => _.Type.AreParameterTypesSame(parameter.Type));
                var perspective = Perspective;
                var row = parameter.Context!.RowIndex is int rowIndex ? perspective!.Entries[rowIndex] : null;
                if (parameter.Column is IViewColumn column
                    && column.BaseIdentifier is Guid columnBaseEntityKindId
                    && await filter.Editor.TryToResetForAsync(presetParameter) is IReadOnlyList<IViewParameter> parameterSet1)
                    await perspective!.RecordUserActionsAsync(presetParameter.Yield()
                        .Concat(await perspective.External.GetColumnReferencedSettablesAsync([presetParameter.Transformer], columnBaseEntityKindId.Yield())),
                        (row switch
                        {
                            ElementManagerTreeViewEntry elementManagerEntry => elementManagerEntry.Element,
                            _ => null
                        }).Yield());
                else if (await filter.Editor.TryToResetForAsync(presetParameter) is IReadOnlyList<IViewParameter> parameterSet2)
                    await perspective!.RecordUserActionsAsync(presetParameter.Yield(), (row switch
                    {
                        ColumnManagerElementManagerTreeViewEntry columnManagerEntry => columnManagerEntry.Column.ColumnIndex == 0
                            ? columnManagerEntry.Element
                            : perspective.External.ElementManagers[0],
                        _ => perspective.External.ElementManagers[0]
                    }).Yield());
            }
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
            await perspective.WriteCsvToAsync(streamWriter);
            await streamWriter.FlushAsync();
            await streamWriter.DisposeAsync();
            streamWriter = null;
            isExportingCsv = true;
            var alias = Perspective?.Alias;
            // The copy action and the path are attached only when the save succeeded, a snack was
            // shown, and a non-blank locator was returned.
            if (await FileSaver.SaveAsync(
                                    JSRuntime,
                                    $"{alias ?? $"{ApplicationName} View"}.csv",
                                    memoryStream.ToArray(),
                                    "text/csv") is AppFileSaveResult result
                && result.IsSuccess
                && await SnacksDerived.TrySuccessAsync(SuperSnacks, $"{(alias is not null ? $"“{alias}”" : "View")} has been exported to CSV.") is Snack savedSnack
                && result.Locator is string locator
                && !locator.IsBlank())
            {
                savedSnack.ShowCopyAction = true;
                // The visible path is shortened to 22 characters, while the copy action still
                // copies the full locator.
                savedSnack.Content = locator.MakeVisualPath(within: 22);
                savedSnack.ContentIsCode = true;
                savedSnack.CopyActionText = locator;
            }
        }
        finally
        {
            isExportingCsv = false;
            if (streamWriter is not null)
                await streamWriter.DisposeAsync();
        }
    }

    /// <summary>
    /// Handles merging selected client-created entries.
    /// </summary>
    async Task HandleMergeSelectedOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        var scope = perspective?.Scope;
        var entityIds = SelectedEntityIds;
        if (clientSession is null || scope is null || entityIds.Count <= 1)
            return;
        var scopeText = await GetScopeTextAsync(clientSession, scope);
        var translation = new[]
        {
            "Merge",
            entityIds.Count.ToNumberText(),
            scopeText.Pluralize()
        }.ToSeparatedWords();
        if (!await DialogService.ShowMessageBoxAsync(translation, noText: "Cancel"))
            return;
        try
        {
            // A null merge result counts as cancelled: no success message is shown, but entries
            // still reload in finally.
            if (await clientSession.MergeEntitiesAsync(scope, entityIds) is null)
                return;
            SuperSnacks.Add(translation, Severity.Success);
        }
        catch (Exception ex)
        {
            await DialogService.ShowExceptionDialogAsync(clientSession, translation, ex, _ => { });
        }
        finally
        {
            ReloadEntries();
        }
    }

    /// <summary>
    /// Browses to the chosen letting perspective.
    /// </summary>
    /// <param name="target">The perspective to browse to.</param>
    async Task HandleShowLettingViewersChooseOnClickAsync(IViewPerspective target)
    {
        var clientSession = ClientSession;
        if (clientSession is null)
            return;
        if (selectedEntry is not null || CanHighlightPreviousLink)
            await ClientSession!.PutHighlightPreviousLink(ActiveTaskPaneId, selectedEntry, target.Metadata.Id, error: null);
        // If the current perspective belongs to the session's open document, it is closed instead
        // of opening the target.
        if (Perspective is IViewPerspective perspective && clientSession.Document is IDocument document && perspective.Metadata.Document == document)
            await clientSession.Views.CloseAsync(perspective.Metadata);
        else
            await ShowPerspective.InvokeAsync(target);
    }

    /// <summary>
    /// Handles showing another perspective from an entry or record entry.
    /// </summary>
    /// <param name="target">The perspective or perspective parameters to browse to.</param>
    /// <param name="parameter">The parameter to inform the perspective of the contextual entry.</param>
    async Task HandleShowOnClickAsync(IViewPerspective target, IViewParameter parameter)
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        var column = parameter.Column;
        var row = parameter.Context!.RowIndex is not null ? perspective!.Entries[parameter.Context.RowIndex.Value] : null;
        var entry = row switch
        {
            RecordEntry recordEntry when recordEntry.RecordDescendants.Last() is var relationshipEntry && perspective!.GetEntryValue(relationshipEntry, parameter.Column!).AsEntity() is var (entityManagerTachyonEntityId, entityKindId, id) && (await clientSession!.GetEntityAsync(relationshipEntry.Perspective!.Scope, entityManagerTachyonEntityId, entityKindId, id)).Entity is IEntity entity => new TreeViewLocalEntry(clientSession, relationshipEntry.Perspective, entity),
            _ => row
        };
        if (clientSession is null || perspective is null || (row switch { RecordEntry recordEntry => recordEntry.RecordDescendants.Last(), _ => row }).EntityManager?.Identifier is not Guid tachyonEntityId || column is null || entry is null || !entry.Perspective!.Scope.AttachParameter(parameter)!.OnDocument(out var parameterDocument) || column.Metadata.Document != perspective.Metadata.Document || column.MetadataReference.ContextIsValidForDocument(parameterDocument))
            return;
        await ShowAsync(clientSession, target, parameter, await AcquireTachyonEntityIdAsync(ClientSession!, entry));
    }

    /// <summary>
    /// Handles splitting entry.
    /// </summary>
    async Task HandleSplitTimeOnClickAsync()
    {
        var clientSession = ClientSession;
        var perspective = Perspective;
        var entry = selectedEntry;
        var metadata = perspective?.Metadata;
        if (isChangingTiming || clientSession is null || perspective is null || entry is null || metadata is null)
            return;
        try
        {
            isChangingTiming = true;

            // Each step must succeed and produce exactly one new entity, or the split stops
            // without labelling or editing anything.
            if (await clientSession.GetEntityLabelKindIdAsync(perspective.Scope) is not Guid labelKindId
                || await perspective.GetEntryValueAsync(entry, labelKindId) is not IViewEntryValue value
                || await perspective.SplitTimeAsync(entry) is not IEntityScope timeScope
                || await clientSession.GetEntityLabelKindIdAsync(timeScope) is not Guid timeScopeLabelKindId
                || await ClientSession!.CreateEntityAsync(timeScope, timeScopeLabelKindId) is not IReadOnlyList<Guid> tachyonEntityIds
                || tachyonEntityIds.Count != 1)
                return;
            // The new time entity copies the label value of the entry it was split from.
            await clientSession.SetEntityLabelAsync(timeScope, tachyonEntityIds[0], value.Content.GetString(value)!);
            ReloadEntries();
            await EditAsync([.. tachyonEntityIds]);
        }
        finally
        {
            isChangingTiming = false;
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
        var metadata = perspective?.Metadata;
        if (isChangingTiming || clientSession is null || perspective is null || entry is null || metadata is null)
            return;
        try
        {
            isChangingTiming = true;
            if (await perspective.SetIsActiveAsync(true, entry) is null)
                return;
            ReloadEntries();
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
        var metadata = perspective?.Metadata;
        if (isChangingTiming || clientSession is null || perspective is null || metadata is null)
            return;
        try
        {
            isChangingTiming = true;
            if (metadata.StartTime is not null)
            {
                // The elapsed time since StartTime is added once, and StartTime is then cleared so
                // a repeated stop adds nothing. EndTime is still updated each time.
                metadata.Remains = metadata.Remains.PlusAccurate(metadata.StartTime.Value, clientSession.SystemTime.CurrentInstant, metadata.Relatedness);
                metadata.StartTime = null;
            }
            metadata.EndTime = clientSession.SystemTime.CurrentInstant;
            await clientSession.UserData.PutAsync(metadata);
            ReloadEntries();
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
            // startIndex is Page * PageSize, so page 2 of size 50 starts at 100. With no table
            // state it starts at 0 with 100 entries.
            var newPager = await perspective.CreateViewPerspectivePagerAsync(
                startIndex: state?.Page * state?.PageSize ?? 0,
                numberOfEntries: state?.PageSize ?? 100,
                observesChanges: false,
                reload: isEntriesReloadRequested);
            // The reload request is consumed by the first load after it is raised, so a later page
            // change reuses cached data.
            isEntriesReloadRequested = false;
            // The previous pager is disposed only after the new one exists, which means entries
            // stay available if creating the new pager throws.
            if (pager is not null)
                await pager.DisposeAsync();
            pager = newPager;
        }
        // The totals and items come from the perspective, not from the pager. When there is no
        // perspective, an empty page with zero items is returned.
        return new()
        {
            TotalItems = Perspective?.EntryCount ?? 0,
            Items = Perspective?.Entries ?? []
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
        if (perspective is null || await SelectColumnsAsync(perspective.Columns.ElementAt(fromIndex)) is not IReadOnlyList<IViewColumn> columns)
            return;
        await perspective.RearrangeColumnsAsync(fromIndex, toIndex, columns);
        ReloadEntries();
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
        // Only entries that now belong to another perspective are checked. These are removed if
        // their entity was deleted or can no longer be found by an exact match on the first
        // column.
        var departedEntries = selectedEntries!.Where(_ => _.Perspective != Perspective).ToArray();
        var tachyonEntityIds = departedEntries.Select(_ => (Guid?)_.Identifier).ToArray();
        var tachyonEntityIdsDeleted = await ClientSession!.AreEntitiesDeletedAsync(Perspective.Scope, tachyonEntityIds);
        List<IViewEntry>? selectedEntriesRemoved = null;
        for (var index = 0; index < tachyonEntityIds.Length; ++index)
            if (tachyonEntityIdsDeleted[index] || (await Perspective.TryToLoadEntriesAsync(startIndex: 0, numberOfEntries: 1, exactMatchValues: Perspective.Columns[0].Yield().Select(_ => ((IBinaryView)_).CreateValue(tachyonEntityIds[index]?.ToString("D")! ?? null)))).entries.Count == 0)
                (selectedEntriesRemoved ??= []).Add(departedEntries[index]);
        selectedEntries!.ExceptWith(selectedEntriesRemoved ?? []);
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
        var clientSession = ClientSession!;
        var scope = perspective.Scope;
        selectedEntityIds!.Clear();
        selectedEntityIds.UnionWith(await clientSession.GetTachyonEntityIdsAsync(scope));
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
    /// Runs a parameter transition for the active client session.
    /// </summary>
    /// <param name="clientSession">The client session that owns the data services.</param>
    /// <param name="target">The target perspective metadata.</param>
    /// <param name="parameter">The parameter to set on the target perspective.</param>
    /// <param name="entityId">The client entry identifier associated with the parameter.</param>
    async Task ShowAsync(IClientSession clientSession, IViewPerspective target, IViewParameter parameter, Guid entityId)
    {
        // Navigation goes ahead only when exactly one target perspective loads and the parameter
        // allows the transition for this entity.
        if ((await clientSession.TryToLoadPerspectivesAsync(target, unobserved: true)).perspectives is not IReadOnlyList<IViewPerspective> perspectives || perspectives.Count != 1 || perspectives[0] is not IViewPerspective newPerspective || !await parameter.CanTransitionAsync(perspectives[0], entityId))
            return;
        if (Perspective.Alias is string alias)
            SuperSnacks.Add($"Navigated to “{alias}” {target.Metadata.ViewKind.Name}", Severity.Info).MakeStackable();
        // The target is loaded before the transition, and edit state is allowed to settle both
        // before and after it, so the navigation state is saved from a steady UI.
        await (newPerspective.IsLoaded ? (Task)Task.CompletedTask : newPerspective.LoadAsync());
        await BlazorFramework.WhenEditStateNormalisedAsync();
        await parameter.TransitionAsync(newPerspective, entityId);
        await BlazorFramework.WhenEditStateNormalisedAsync();
        await clientSession.AcquireNavigationViewStateAndPutAsync(ActiveTaskPaneId);
    }

    static async Task<string> GetScopeTextAsync(IClientSession clientSession, IEntityScope scope)
    {
        var entityEditor = await scope.EntityUse.Introduction.GetEntityEditorAsync(clientSession, scope);
        return entityEditor.DescribeScope(scope);
    }
}
