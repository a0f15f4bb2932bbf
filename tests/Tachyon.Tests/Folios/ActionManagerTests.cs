/*
 * Defines a row action on work items that sets the done trait to true. Preparing it must list the
 * rows it would write without writing them, and invoking it must write every given row. A
 * predicate on the name trait must skip the row it rejects, with the reason PredicateNotMet.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services.Actions;

namespace Tachyon.Tests.Folios;

public sealed class ActionManagerTests
{
    /// <summary>
    /// Creates the action through the manager and returns that same manager, so later calls run on
    /// the instance that holds the new action. With a null predicate, every row passed in is
    /// written.
    /// </summary>
    static async Task<IActionManager> ActionAsync(ManagerWorkspace workspace, Guid actionId, IFormulaNode? predicate)
    {
        var manager = workspace.Scope.Resolve<IActionManager>();
        var action = new ActionDefinition { Id = actionId, Name = "Done", Scope = new BuiltInEntityScope(BuiltInType.WorkItem), Target = new ActionTarget { Kind = ActionTargetKind.Row }, Predicate = predicate, Writes = [new ActionWrite { TraitId = workspace.DoneTraitId, Value = new FormulaBooleanNode(true) }] };
        Assert.True(await manager.ApplyActionChangesAsync(new ActionChanges { CreatedActions = [action] }));
        return manager;
    }

    [Fact]
    public async Task ActionPreparedAndInvokedOnTwoRowsWritesBoth()
    {
        await using var workspace = await ManagerWorkspace.OpenAsync();
        var actionId = Guid.NewGuid();
        var manager = await ActionAsync(workspace, actionId, null);

        var preparation = await manager.PrepareAsync(actionId, workspace.PersonId, [workspace.ReportId, workspace.InvoiceId]);
        Assert.Equal([workspace.ReportId, workspace.InvoiceId], preparation.WrittenRowIds);
        // Preparation reports the rows but leaves the trait unset.
        Assert.Null(await workspace.TraitValueAsync(workspace.ReportId, workspace.DoneTraitId));
        var result = await manager.InvokeAsync(actionId, workspace.PersonId, [workspace.ReportId, workspace.InvoiceId]);
        Assert.Equal([workspace.ReportId, workspace.InvoiceId], result.WrittenRowIds);
        Assert.Equal(true, await workspace.TraitValueAsync(workspace.ReportId, workspace.DoneTraitId));
        Assert.Equal(true, await workspace.TraitValueAsync(workspace.InvoiceId, workspace.DoneTraitId));
    }

    [Fact]
    public async Task RowThePredicateRejectsIsLeftAlone()
    {
        await using var workspace = await ManagerWorkspace.OpenAsync();
        var actionId = Guid.NewGuid();
        // This is true only for the work item named as the report, so the invoice row fails it.
        var isReport = new FormulaFunctionCallNode(FormulaFunction.Equal, [new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]), new FormulaStringNode("Write the report")]);
        var manager = await ActionAsync(workspace, actionId, isReport);

        var result = await manager.InvokeAsync(actionId, workspace.PersonId, [workspace.ReportId, workspace.InvoiceId]);
        Assert.Equal([workspace.ReportId], result.WrittenRowIds);
        Assert.Equal(ActionSkipReason.PredicateNotMet, result.SkippedRows[workspace.InvoiceId]);
        Assert.Null(await workspace.TraitValueAsync(workspace.InvoiceId, workspace.DoneTraitId));
    }
}
