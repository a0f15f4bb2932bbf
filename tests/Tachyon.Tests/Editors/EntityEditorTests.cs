using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios.Editors;

namespace Tachyon.Tests.Editors;

/// <summary>
/// The entity editor, opened from the workspace scope as registered, with its options.
/// </summary>
public class EntityEditorTests
{
    static async Task<IEntityEditor> OpenAsync(EditorWorkspace workspace, params Guid[] ids)
    {
        var editor = workspace.Scope.Resolve<Func<EntityEditorOptions, IEntityEditor>>()(new() { EntityIds = ids, Scope = new BuiltInEntityScope(BuiltInType.WorkItem) });
        await editor.Initialization;
        return editor;
    }

    static IEntityEditorField Field(IEntityEditor editor, Guid traitId) => editor.TraitFields.Single(field => field.Source.AsT1 == traitId);

    [Fact]
    public async Task CreatesAWorkItemWithANameAndATraitValue()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        using var editor = await OpenAsync(workspace);
        Assert.Equal(EntityEditorMode.Creating, editor.Mode);
        Field(editor, workspace.NameTraitId).Value = "Plan the week";
        Field(editor, workspace.DueTraitId).Value = EditorWorkspace.Monday.AddDays(4);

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
        name.Value = " ";

        Assert.True(name.IsRequired);
        Assert.Equal(EntityEditorFieldInvalidity.Required, name.Invalidity);
        Assert.False(editor.IsValid);
        await Assert.ThrowsAsync<InvalidOperationException>(() => editor.CommitAsync());
    }

    [Fact]
    public async Task ModifiesTwoWorkItemsAtOnce()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        using var editor = await OpenAsync(workspace, workspace.WorkItemId, workspace.OtherWorkItemId);
        var name = Field(editor, workspace.NameTraitId);
        Assert.Equal(EntityEditorMode.Modifying, editor.Mode);
        Assert.True(name.IsMixed);
        Field(editor, workspace.DueTraitId).Value = EditorWorkspace.Monday.AddDays(1);

        Assert.Empty(await editor.CommitAsync());

        foreach (var id in new[] { workspace.WorkItemId, workspace.OtherWorkItemId })
            Assert.Equal(EditorWorkspace.Monday.AddDays(1), workspace.ValueOf(workspace.Core.TryGetWorkItem(id), workspace.DueTraitId));
        Assert.Equal("Read the mail", workspace.ValueOf(workspace.Core.TryGetWorkItem(workspace.OtherWorkItemId), workspace.NameTraitId));
    }
}
