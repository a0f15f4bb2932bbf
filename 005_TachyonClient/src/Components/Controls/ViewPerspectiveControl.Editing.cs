// The parts of ViewPerspectiveControl that create, edit, merge, split and act on entries, show other perspectives
// and offer example filters; they wait for the entity editor, merge and action dialogs (see README).
using System.Text.Json;
using Humanizer;
using Microsoft.AspNetCore.Components.Web;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Actions;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveControl
{
    /// <summary>
    /// Gets a value indicating whether the selected entries can be merged.
    /// </summary>
    bool CanMergeSelected
        => ClientSession?.CanMergeEntities(Perspective?.Scope) == true
        && SelectedEntityIds.Count is > 1;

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
    /// Handles edit selected entries.
    /// </summary>
    Task HandleEditSelectedOnClickAsync()
        => EditAsync(SelectedEntityIds);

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
