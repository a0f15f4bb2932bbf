/*
 * Checks that a label timing formula, wired as the Label default, is evaluated for whatever the
 * person is timing and follows timing from one work item to another. The manager's Initialization
 * is awaited before changes are applied.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Tests.Folios;

public sealed class TimingFormulaManagerTests
{
    [Fact]
    public async Task LabelFollowsASwitchOfTimingFromOneWorkItemToAnother()
    {
        await using var workspace = await ManagerWorkspace.OpenAsync();
        var manager = workspace.Scope.Resolve<ITimingFormulaManager>();
        await manager.Initialization;
        var labelId = Guid.NewGuid();
        var label = new TimingFormulaDefinition(labelId, TimingFormulaKind.Label, "Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]));
        // The dictionary wires the new definition as the Label formula, which the snapshot check
        // then confirms.
        Assert.True(await manager.ApplyTimingFormulaChangesAsync(new([label], null, null, new Dictionary<TimingFormulaKind, Guid> { [TimingFormulaKind.Label] = labelId })));
        Assert.Equal(labelId, manager.GetSnapshot().WiredFormulaIds[TimingFormulaKind.Label]);

        using var timingLabel = manager.ObserveTiming(workspace.PersonId, TimingFormulaKind.Label);
        // Nothing is timed yet, so both parts of the evaluation are null.
        Assert.Equal((null, null), timingLabel.Evaluation);
        await workspace.StartTimingAsync(workspace.ReportId);
        Assert.Equal((null, "Write the report"), timingLabel.Evaluation);
        // Starting timing on the invoice with no stop in between is enough for the label to
        // switch.
        await workspace.StartTimingAsync(workspace.InvoiceId);
        Assert.Equal((null, "Send the invoice"), timingLabel.Evaluation);
    }
}
