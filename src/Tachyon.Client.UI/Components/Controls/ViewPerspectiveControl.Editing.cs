// The parts of ViewPerspectiveControl that create, edit, merge, split and act on entries, show other perspectives
// and offer example filters.
using Humanizer;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Actions;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveControl
{
    /// <summary>
    /// Gets a value indicating whether the selected entries can be merged: the session merges time slices.
    /// </summary>
    bool CanMergeSelected
        => ClientSession is not null && IsTimeSliceScope
        && SelectedEntityIds.Count is > 1;

    /// <summary>
    /// Gets a value indicating whether the selected entry is a time slice that can be split.
    /// </summary>
    bool CanSplitSelected
        => ClientSession is not null && IsTimeSliceScope && selectedEntry is not null;

    /// <summary>
    /// Gets a value indicating whether the perspective's entries are time slices.
    /// </summary>
    bool IsTimeSliceScope
        => Scope is BuiltInEntityScope { BuiltInType: BuiltInType.TimeSlice };

    /// <summary>
    /// Gets the session's actions for the perspective's scope.
    /// </summary>
    IReadOnlyList<IAction> ScopeActions
        => ClientSession is { } clientSession && Scope is { } scope ? [.. clientSession.Actions.Where(action => action.Scope.Equals(scope))] : [];

    /// <summary>
    /// Adds a new client-created entry for the perspective.
    /// </summary>
    public Task CreateAsync()
        => HandleCreateOnClickAsync();

    /// <summary>
    /// Edits the specified entities.
    /// </summary>
    async Task EditAsync(IReadOnlyList<Guid> entityIds)
    {
        var clientSession = ClientSession;
        var scope = Scope;
        if (clientSession is null || scope is null)
            return;
        var editedEntityIds = await DialogService.ShowModifyEntitiesDialogAsync(BlazorFramework, clientSession, scope, entityIds);
        if (editedEntityIds is null || editedEntityIds.Count == 0)
            return;
        ReloadEntries();
        SuperSnacks.Success($"Edited {GetScopeText(scope).ToQuantity(editedEntityIds.Count, ShowQuantityAs.Words)}");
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
    /// Finds an example filter by mouse press inside the clicked entry.
    /// </summary>
    /// <param name="entry">The entry at the mouse press location.</param>
    /// <param name="e">The mouse event arguments.</param>
    async Task FindExampleAsync(IViewEntry entry, MouseEventArgs e)
    {
        example = null;
        exampleFilters = null;
        exampleParameterValues = null;
        var columnId = await JSRuntime.InvokeAsync<Guid?>("Tachyon.Views.findColumn", entriesContainer, e.ClientX, e.ClientY);
        var columns = Perspective!.OrderedColumns;
        // With exactly one column, that column is used no matter where the click landed. With more
        // columns, the column ID reported by the script must match a column's ID.
        var column = columns.Count switch
        {
            0 => null,
            1 => columns.Single(),
            _ => columnId.HasValue
                ? columns.SingleOrDefault(_ => _.Id == columnId.Value)
                : null
        };
        if (column is null || !entry.Values.TryGetValue(column.Id, out var value) || value is ViewEntryNullValue or ViewEntryFaultValue)
            return;
        var text = TimingFormulaValueControl.Format(value);
        // The filters the column's example gives come from a view editor, which is let go unchanged. Only a user
        // view has a predicate to add them to.
        if (Perspective.View.Kind.IsT0)
            using (var editor = await ClientSession!.StartModifyingViewAsync(Perspective.View.Id))
                exampleFilters = editor.Columns.SingleOrDefault(_ => _.Id == column.Id)?.GetExampleFilters(value);
        exampleParameterValues = [.. Perspective.View.Parameters.Values.Where(parameter => parameter.DataType == column.DisplayDataType).Select(parameter => (parameter, value, $"{parameter.Name}: {text}"))];
        example = value;
        exampleColumn = column;
    }

    /// <summary>
    /// Finds the other perspectives the selected entry can be shown in: those with a parameter taking its id, and the
    /// other perspectives of its scope, which let viewers choose.
    /// </summary>
    void FindShowTargets()
    {
        var perspectives = ClientSession?.ViewPerspectives.Where(perspective => perspective != Perspective).ToList() ?? [];
        var entityDataType = Scope is BuiltInEntityScope builtInScope && Enum.TryParse<DataType>(builtInScope.BuiltInType.ToString(), out var dataType) ? dataType : DataType.ListValue;
        showTargets = [.. perspectives.SelectMany(perspective => perspective.View.Parameters.Values
            .Where(parameter => parameter.DataType is DataType.Id || parameter.DataType == entityDataType)
            .Select(parameter => (perspective, parameter, $"{perspective.View.Name} ({parameter.Name})")))];
        showTargetsLettingViewersChoose = [.. perspectives.Where(perspective => Scope is { } scope && perspective.View.Kind.Match(user => user.EntityScope, selection => selection.EntityScope, _ => null, _ => (IEntityScope?)null) is { } targetScope && targetScope.Equals(scope))];
    }

    /// <summary>
    /// Handles a clicked action in the toolbar.
    /// </summary>
    /// <param name="action">The action to run.</param>
    async Task HandleActionOnClickAsync(IAction action)
    {
        var clientSession = ClientSession;
        var scope = Scope;
        var rowIds = SelectedEntityIds;
        if (isInvokingAction || clientSession is null || scope is null || rowIds.Count == 0)
            return;
        var scopeText = GetScopeText(scope);
        try
        {
            isInvokingAction = true;
            // The action is prepared first, so the person confirms what it will write before it does.
            var preparation = await clientSession.PrepareActionAsync(action.Id, rowIds);
            if (await DialogService.ShowQuestionDialogAsync(action.Name, $"“{action.Name}” will write {preparation.WrittenRowIds.Count} of {scopeText.ToQuantity(rowIds.Count)} and skip {preparation.SkippedRows.Count}. Invoke it?") is not true)
                return;
            var result = await clientSession.InvokeActionAsync(action.Id, rowIds);
            ReloadEntries();
            await DialogService.ShowActionResultDialogAsync(action.Name, result, rowIds.Count, scopeText);
        }
        finally
        {
            isInvokingAction = false;
        }
    }

    /// <summary>
    /// Handles creating entries.
    /// </summary>
    async Task HandleCreateOnClickAsync()
    {
        var clientSession = ClientSession;
        var scope = Scope;
        if (clientSession is null || scope is null)
            return;

        // The entity editor dialog creates the entity, and can go on creating more of the scope.
        var newEntityIds = await DialogService.ShowCreateEntityDialogAsync(BlazorFramework, clientSession, scope);
        if (newEntityIds.Count == 0)
            return;
        SuperSnacks.Success($"Added new {GetScopeText(scope)}");
        ReloadEntries();
    }

    /// <summary>
    /// Handles edit selected entries.
    /// </summary>
    Task HandleEditSelectedOnClickAsync()
        => EditAsync(SelectedEntityIds);

    /// <summary>
    /// Handles an example filter: the view editor opens with the filter added to the view's predicate.
    /// </summary>
    /// <param name="filter">The chosen example filter.</param>
    async Task HandleExampleFilterOnClickAsync(ViewEditorExampleFilter filter)
    {
        if (ClientSession is { } clientSession && Perspective is { } perspective && example is { } value && exampleColumn is { } column)
            await DialogService.ShowModifyViewDialogAsync(BlazorFramework, clientSession, perspective.View.Id, editor => editor.Columns.Single(_ => _.Id == column.Id).AddExampleFilter(value, filter));
    }

    /// <summary>
    /// Handles selecting an example parameter value.
    /// </summary>
    /// <param name="parameter">The originating parameter.</param>
    /// <param name="value">The selected option value.</param>
    async Task HandleExampleParameterOnClickAsync(IViewParameter parameter, IViewEntryValue value)
    {
        if (Perspective is { } perspective)
            await perspective.SetParameterValueAsync(parameter, value);
    }

    /// <summary>
    /// Handles merging selected client-created entries.
    /// </summary>
    async Task HandleMergeSelectedOnClickAsync()
    {
        var clientSession = ClientSession;
        var scope = Scope;
        var entityIds = SelectedEntityIds;
        if (isMerging || clientSession is null || scope is null || entityIds.Count <= 1)
            return;
        var mergeText = $"Merge {GetScopeText(scope).ToQuantity(entityIds.Count, ShowQuantityAs.Words)}";
        try
        {
            isMerging = true;
            // The merge time dialog confirms the merge. A cancelled merge shows no success message,
            // but entries still reload in finally.
            if (!await DialogService.ShowMergeTimeDialogAsync(BlazorFramework, clientSession, entityIds))
                return;
            SuperSnacks.Success(mergeText);
        }
        catch (Exception ex)
        {
            await DialogService.ShowErrorDialogAsync(mergeText, ex.Message);
        }
        finally
        {
            isMerging = false;
            ReloadEntries();
        }
    }

    /// <summary>
    /// Browses to the chosen letting perspective.
    /// </summary>
    /// <param name="target">The perspective to browse to.</param>
    Task HandleShowLettingViewersChooseOnClickAsync(IViewPerspective target)
        => ShowPerspective.InvokeAsync(target);

    /// <summary>
    /// Handles showing another perspective from an entry or record entry.
    /// </summary>
    /// <param name="target">The perspective or perspective parameters to browse to.</param>
    /// <param name="parameter">The parameter to inform the perspective of the contextual entry.</param>
    async Task HandleShowOnClickAsync(IViewPerspective target, IViewParameter parameter)
    {
        var clientSession = ClientSession;
        if (clientSession is null || selectedEntry is not { } entry)
            return;
        await ShowAsync(clientSession, target, parameter, entry.EntityId);
    }

    /// <summary>
    /// Handles splitting entry.
    /// </summary>
    async Task HandleSplitTimeOnClickAsync()
    {
        var clientSession = ClientSession;
        var entry = selectedEntry;
        if (isChangingTiming || clientSession is null || entry is null || !IsTimeSliceScope)
            return;
        try
        {
            isChangingTiming = true;

            // The time slice is split in the middle in a timeframe editor: the new time slice has the
            // subject of the one it was split from, and the person adjusts both before committing (the dialog sees
            // the split as where it starts, so it may commit unchanged).
            var editor = await clientSession.StartEditingTimeframeAsync(entry.EntityId);
            if (editor.TimeSlices.SingleOrDefault(_ => _.Id == entry.EntityId) is not { } timeSlice)
                return;
            var range = timeSlice.Range;
            var middle = range.Start + range.Length / 2;
            timeSlice.SetEnd(middle);
            editor.AddTimeSlice(timeSlice.SubjectScope, timeSlice.SubjectId, new(middle, range.End));
            if ((await DialogService.ShowTimeframeEditorDialogAsync(BlazorFramework, clientSession, editor, "Split Time", canCommitUnchanged: true)).Count > 0)
                ReloadEntries();
        }
        finally
        {
            isChangingTiming = false;
        }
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
        // The target is given the entity, labelled as the entry's first column shows it, and is shown even when it
        // had the entity already.
        var label = selectedEntry is { } entry && Perspective?.OrderedColumns.FirstOrDefault() is { } column && entry.Values.TryGetValue(column.Id, out var value) ? TimingFormulaValueControl.Format(value) : string.Empty;
        await target.SetParameterValueAsync(parameter, new ViewEntryEntityValue(entityId, label));
        SuperSnacks.Info($"Showing “{target.View.Name}”");
        await ShowPerspective.InvokeAsync(target);
    }

    static string GetScopeText(IEntityScope scope)
        => (scope is BuiltInEntityScope builtInScope ? builtInScope.BuiltInType.ToString() : "List Value").Humanize(LetterCasing.LowerCase);
}
