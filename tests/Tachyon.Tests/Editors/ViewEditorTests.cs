/*
 * Exercises the view editor, opened through a factory that takes options. An entity scope alone
 * opens it for creating, a ViewId opens it for modifying, and a DuplicateViewId opens it for
 * copying. Each test commits and then reads the saved view back, checking names, columns and
 * parameters. It also checks that a copy's parameter ids are remapped inside its predicate, that a
 * built-in view accepts a column, and that a pattern column keeps a display formula replaced by
 * hand.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Folios.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Tests.Editors;

/// <summary>
/// The view editor, opened from the workspace scope as registered, with its options.
/// </summary>
public class ViewEditorTests
{
    [Fact]
    public async Task CreatesAViewWithAColumnAndAParameterThatTheViewManagerLists()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        var views = workspace.Scope.Resolve<IViewManager>();
        using var editor = workspace.Scope.Resolve<Func<ViewEditorOptions, IViewEditor>>()(new() { Scope = new BuiltInEntityScope(BuiltInType.WorkItem) });
        await editor.Initialization;
        Assert.Equal(ViewEditorMode.Creating, editor.Mode);
        editor.Name = "Due work";
        // The test checks only that the parameter's id reaches the saved view.
        var parameter = editor.CreateParameter("Since", DataType.DateTime, null);
        // The column reads the workspace's name trait from each work item through a TraitValue
        // call on the trait's guid.
        editor.CreateColumn("Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]));
        Assert.True(editor.IsValid);

        Assert.True(await editor.CommitAsync());

        // The view is found by id rather than taken as the single view, because the manager also
        // lists built-in views, as the built-in test relies on.
        var view = Assert.Single(views.Views, view => view.Id == editor.ViewId);
        Assert.Equal("Due work", view.Name);
        Assert.Equal("Name", Assert.Single(view.Columns.Values).Name);
        Assert.Equal(parameter.Id, Assert.Single(view.Parameters.Values).Id);
    }

    [Fact]
    public async Task ModifyingAViewStartsFromItsNameAndIsValid()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        var open = workspace.Scope.Resolve<Func<ViewEditorOptions, IViewEditor>>();
        using var creator = open(new() { Scope = new BuiltInEntityScope(BuiltInType.WorkItem) });
        await creator.Initialization;
        creator.Name = "Due work";
        Assert.True(await creator.CommitAsync());

        using var editor = open(new() { ViewId = creator.ViewId });
        await editor.Initialization;

        Assert.Equal(ViewEditorMode.Modifying, editor.Mode);
        Assert.Equal("Due work", editor.Name);
        // The view was committed with nothing but a name, so starting from that name alone must
        // already be valid.
        Assert.True(editor.IsValid);
    }

    [Fact]
    public async Task DuplicatingAViewGivesItsParametersNewIdsThatItsFormulasRead()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        var open = workspace.Scope.Resolve<Func<ViewEditorOptions, IViewEditor>>();
        using var source = open(new() { Scope = new BuiltInEntityScope(BuiltInType.WorkItem) });
        await source.Initialization;
        source.Name = "Named";
        var parameter = source.CreateParameter("Name", DataType.SingleLineText, null);
        // The predicate compares the name trait with the string parameter, so the parameter's id
        // is stored inside the formula as a guid node with no type.
        source.Predicate!.Value = new FormulaFunctionCallNode(FormulaFunction.Equal, [new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]), new FormulaFunctionCallNode(FormulaFunction.StringParameter, [new FormulaGuidNode(null, parameter.Id)])]);
        Assert.True(await source.CommitAsync());

        using var copy = open(new() { DuplicateViewId = source.ViewId });
        await copy.Initialization;
        Assert.True(await copy.CommitAsync());

        var view = Assert.Single(workspace.Scope.Resolve<IViewManager>().Views, view => view.Id == copy.ViewId);
        var copiedParameterId = Assert.Single(view.Parameters.Values).Id;
        Assert.NotEqual(parameter.Id, copiedParameterId);
        // Parameters[1] is the StringParameter call, the second argument of Equal as built in the
        // source view.
        var read = Assert.IsType<FormulaFunctionCallNode>(Assert.IsType<FormulaFunctionCallNode>(view.Predicate).Parameters[1]);
        Assert.Equal(copiedParameterId, Assert.IsType<FormulaGuidNode>(Assert.Single(read.Parameters)).Guid);
    }

    [Fact]
    public async Task ABuiltInViewOpensAndTakesANewColumn()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        var views = workspace.Scope.Resolve<IViewManager>();
        await views.Initialization;
        // The manager is awaited first so that Views is read after initialization, and the work
        // item view is picked by its kind's second case holding a work item scope.
        var workItems = views.Views.Single(view => view.Kind.IsT1 && view.Kind.AsT1.EntityScope is BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem });
        using var editor = workspace.Scope.Resolve<Func<ViewEditorOptions, IViewEditor>>()(new() { ViewId = workItems.Id });
        await editor.Initialization;

        editor.CreateColumn("Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]));

        Assert.True(await editor.CommitAsync());
        // This reads the view object fetched before the edit, so the commit is expected to update
        // that same instance, which starts with no columns.
        Assert.Equal("Name", Assert.Single(workItems.Columns.Values).Name);
    }

    [Fact]
    public async Task AColumnFromAPatternKeepsAFormulaSetByHand()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        var views = workspace.Scope.Resolve<IViewManager>();
        using var editor = workspace.Scope.Resolve<Func<ViewEditorOptions, IViewEditor>>()(new() { Scope = new BuiltInEntityScope(BuiltInType.WorkItem) });
        await editor.Initialization;
        var pattern = editor.ColumnPatterns.Single(pattern => pattern.Name == "Time in a period");
        var application = editor.StartApplyingColumnPattern(pattern);
        // The pattern has one hole, and it is answered with the week option.
        Assert.Single(application.Answers).Choose(pattern.Holes[0].Options.Single(option => option.Text == "week"));
        var column = editor.CreateColumn(application);
        var byHand = new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]);
        // The display formula is replaced after the column is built from the pattern, and the
        // commit must keep this value rather than the pattern's.
        column.Display.Value = byHand;

        Assert.True(await editor.CommitAsync());
        Assert.Equal(byHand, Assert.Single(views.Views.Single(view => view.Id == editor.ViewId).Columns.Values).Display, FormulaNodeEqualityComparer.Instance);
        // Keeps the pattern application alive until here, so garbage collection cannot reclaim it
        // during the commit and the check.
        GC.KeepAlive(application);
    }
}
