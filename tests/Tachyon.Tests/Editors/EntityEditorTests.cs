/*
 * Tests the entity editor against EditorWorkspace's SQLite-backed workspace. Editors come from an
 * Autofac factory that takes EntityEditorOptions. No entity ids means creating a new entity in the
 * scope, and several ids means modifying those entities together. Fields are set by value and
 * validated, then committed as a transaction. The last test starts a client session so selection
 * views exist, adds a column to them, and waits until list and trait-subject choices carry that
 * column's value.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Tests.Editors;

/// <summary>
/// The entity editor, opened from the workspace scope as registered, with its options.
/// </summary>
public class EntityEditorTests
{
    /// <summary>
    /// Autofac supplies the Func as a factory taking the options; Initialization must finish before
    /// the fields are read.
    /// </summary>
    static async Task<IEntityEditor> OpenAsync(EditorWorkspace workspace, params Guid[] ids)
    {
        var editor = workspace.Scope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new() { EntityIds = ids, Scope = new BuiltInEntityScope(BuiltInType.WorkItem) });
        await editor.Initialization;
        return editor;
    }

    /// <summary>
    /// Source is a union whose second case is a trait id; Single fails unless exactly one field has
    /// that trait.
    /// </summary>
    static IEntityEditorField Field(IEntityEditor editor, Guid traitId) => editor.TraitFields.Single(field => field.Source.AsT1 == traitId);

    [Fact]
    public async Task CreatesAWorkItemWithANameAndATraitValue()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        using var editor = await OpenAsync(workspace);
        Assert.Equal(EntityEditorMode.Creating, editor.Mode);
        Field(editor, workspace.NameTraitId).Value = "Plan the week";
        Field(editor, workspace.DueTraitId).Value = EditorWorkspace.Monday.AddDays(4);

        // CommitAsync returns the ids of created entities, here a single one.
        var ids = await editor.CommitAsync("create");

        var workItem = workspace.Core.TryGetWorkItem(Assert.Single(ids));
        Assert.Equal("Plan the week", workspace.ValueOf(workItem, workspace.NameTraitId));
        Assert.Equal(EditorWorkspace.Monday.AddDays(4), workspace.ValueOf(workItem, workspace.DueTraitId));
        Assert.True(editor.IsCommitted);
    }

    [Fact]
    public async Task RejectsAnEmptyRequiredName()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        using var editor = await OpenAsync(workspace);
        var name = Field(editor, workspace.NameTraitId);
        Field(editor, workspace.DueTraitId).Value = EditorWorkspace.Monday;
        // Whitespace alone counts as empty for the required name.
        name.Value = " ";

        Assert.True(name.IsRequired);
        Assert.Equal(EntityEditorFieldInvalidity.Required, name.Invalidity);
        Assert.False(editor.IsValid);
        // Committing while invalid throws instead of applying anything.
        await Assert.ThrowsAsync<InvalidOperationException>(() => editor.CommitAsync());
    }

    [Fact]
    public async Task ModifiesTwoWorkItemsAtOnce()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        using var editor = await OpenAsync(workspace, workspace.WorkItemId, workspace.OtherWorkItemId);
        var name = Field(editor, workspace.NameTraitId);
        Assert.Equal(EntityEditorMode.Modifying, editor.Mode);
        // The two work items have different names, so the name field is mixed.
        Assert.True(name.IsMixed);
        Field(editor, workspace.DueTraitId).Value = EditorWorkspace.Monday.AddDays(1);

        // Modifying creates nothing, so no ids come back.
        Assert.Empty(await editor.CommitAsync());

        foreach (var id in new[] { workspace.WorkItemId, workspace.OtherWorkItemId })
            Assert.Equal(EditorWorkspace.Monday.AddDays(1), workspace.ValueOf(workspace.Core.TryGetWorkItem(id), workspace.DueTraitId));
        // The untouched mixed name field leaves each work item with its own name.
        Assert.Equal("Read the mail", workspace.ValueOf(workspace.Core.TryGetWorkItem(workspace.OtherWorkItemId), workspace.NameTraitId));
    }

    [Fact]
    public async Task ListFieldOffersItsValuesByTheFirstColumnOfTheListsView()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        Guid priorityTraitId = Guid.NewGuid(), levelTraitId = Guid.NewGuid(), fieldNameTraitId = Guid.NewGuid();
        await workspace.Core.ApplyTransactionAsync(new(
        [
            new CreateTraits([new Trait(fieldNameTraitId, new BuiltInTraitSubject(BuiltInType.Trait), DataType.SingleLineText, new Dictionary<Guid, ITraitValue>())]),
            new CreateTraits([new Trait(priorityTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.ListValue, new Dictionary<Guid, ITraitValue> { [fieldNameTraitId] = new StringTraitValue(DataType.SingleLineText, "Priority") }), new Trait(levelTraitId, new TraitTraitSubject(priorityTraitId), DataType.SingleLineText, new Dictionary<Guid, ITraitValue>())]),
            new CreateListValues([new ListValue(Guid.NewGuid(), priorityTraitId, new Dictionary<Guid, ITraitValue> { [levelTraitId] = new StringTraitValue(DataType.SingleLineText, "High") })]),
        ], "list", workspace.PersonId));
        // The choices are named through the selection views of the workspace's running session.
        await workspace.Store.SetWorkspaceGuidMetadatumAsync(WorkspaceMetadatumKey.PerspectivePersonId, workspace.PersonId);
        var session = workspace.Scope.Resolve<IClientSession>();
        await session.InitializeAsync();
        var viewManager = workspace.Scope.Resolve<IViewManager>();
        IView? values;
        // Polls every 50 ms until the session's view manager has a selection view over the
        // priority list's values.
        while ((values = viewManager.Views.FirstOrDefault(view => view.Kind.Value is SelectionViewKind { EntityScope: TraitEntityScope scope } && scope.TraitId == priorityTraitId)) is null)
            await Task.Delay(50);
        await values.Initialization;
        // Adds a Level column to that view; CreateColumnAsync reports success as a bool.
        Assert.True(await viewManager.CreateColumnAsync(values.Id, Guid.NewGuid(), "Level", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, levelTraitId)])));

        using (var editor = await OpenAsync(workspace, workspace.WorkItemId))
        {
            // One choice, for the single list value.
            var choice = Assert.Single(Field(editor, priorityTraitId).Choices);
            // Choice entries fill in asynchronously; this waits up to 600 polls of 50 ms, about 30
            // seconds.
            for (var wait = 0; wait < 600 && choice.Entry?.Values.Values.FirstOrDefault() is not ViewEntryStringValue; ++wait)
                await Task.Delay(50);
            // The choice is named by the first column's value, the level "High".
            Assert.Equal("High", Assert.IsType<ViewEntryStringValue>(choice.Entry?.Values.Values.FirstOrDefault()).Value);
        }
        // A new trait's subject offers the list's values by the list's name, as the trait selection view names it.
        var traits = viewManager.Views.Single(view => view.Kind.Value is SelectionViewKind { EntityScope: BuiltInEntityScope { BuiltInType: BuiltInType.Trait } });
        await traits.Initialization;
        Assert.True(await viewManager.CreateColumnAsync(traits.Id, Guid.NewGuid(), "Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, fieldNameTraitId)])));
        // No ids with the trait scope opens an editor for creating a trait.
        using (var editor = workspace.Scope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new() { EntityIds = [], Scope = new BuiltInEntityScope(BuiltInType.Trait) }))
        {
            await editor.Initialization;
            // AsT0 is the intrinsic case of the field source; the choice picked is the subject
            // meaning the priority list's values.
            var choice = editor.IntrinsicFields.Single(field => field.Source.AsT0 is IntrinsicValue.TraitSubject).Choices.Single(choice => Equals(choice.Value, new TraitTraitSubject(priorityTraitId)));
            for (var wait = 0; wait < 600 && choice.Entry?.Values.Values.FirstOrDefault() is not ViewEntryStringValue; ++wait)
                await Task.Delay(50);
            // That choice is named "Priority", the value of the name column just added to the
            // trait view.
            Assert.Equal("Priority", Assert.IsType<ViewEntryStringValue>(choice.Entry?.Values.Values.FirstOrDefault()).Value);
        }
        // The session is terminated before the workspace is disposed.
        await session.TerminateAsync();
    }
}
