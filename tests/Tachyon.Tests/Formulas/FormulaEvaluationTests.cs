/*
 * Parses formula text, materializes it as a runtime formula, builds an expression and observes it
 * against a work item. The test then checks that the observed values follow a transaction that
 * changes trait values and adds a time slice. Observe chains the text parser, the runtime
 * transcoder and the expression observer, all resolved from the workspace's scope.
 */
using Autofac;
using Epiforge.Extensions.Expressions.Observable;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Tests.Formulas;

public sealed class FormulaEvaluationTests : IDisposable
{
    readonly FormulaWorkspace workspace = new();

    public void Dispose() => workspace.Dispose();

    IObservableExpression<object> Observe(string text, IDynamoEntity entity)
    {
        var parse = workspace.Text().Parse(text);
        // The failure message lists the diagnostic kinds, so a parse that fails shows why.
        Assert.True(parse.IsValid, string.Join(", ", parse.Diagnostics.Select(diagnostic => diagnostic.Kind)));
        var runtime = workspace.Scope.Resolve<IRuntimeFormulaTranscoder>().Materialize(parse.Formula!);
        return workspace.Scope.Resolve<IExpressionObserver>().Observe(runtime.BuildExpression(new FormulaExpressionBuildingOptions()), entity);
    }

    [Fact]
    public async Task TextIsEvaluatedAgainstTheGraphAndFollowsIt()
    {
        // The graph must exist before the work item can be looked up and observed.
        await workspace.CreateAsync();
        var workItem = workspace.Core.TryGetWorkItem(workspace.WorkItemId)!;

        using var name = Observe("TraitValue([Name])", workItem);
        using var time = Observe("Sum(TimeSlices, {TimeSliceRangeLength})", workItem);
        using var isDue = Observe("LessThan(TraitValue([Due]), 2026-01-15)", workItem);
        Assert.Equal((null, "Write the report"), name.Evaluation);
        // The two slices from CreateAsync last one hour and half an hour, which total 1.5 hours.
        Assert.Equal((null, TimeSpan.FromHours(1.5)), time.Evaluation);
        // Due is five days after FormulaWorkspace.Monday, which is before the literal in the
        // formula, so LessThan is true.
        Assert.Equal((null, true), isDue.Evaluation);

        // One transaction renames the item, moves Due to fifteen days after Monday and adds a
        // half-hour slice, and each of the three observers is expected to follow its part of the
        // change.
        await workspace.Core.ApplyTransactionAsync(new(
        [
            new UpdateWorkItemTraitValues(workspace.WorkItemId, new Dictionary<Guid, ITraitValueChange>
            {
                [workspace.NameTraitId] = new StringTraitValueChange(DataType.SingleLineText, "Write the report", "Send the report"),
                [workspace.DueTraitId] = new DateTimeTraitValueChange(FormulaWorkspace.Monday.AddDays(5), FormulaWorkspace.Monday.AddDays(15)),
            }),
            new CreateTimeSlices([new TimeSlice(Guid.NewGuid(), workspace.AssignmentId, new(FormulaWorkspace.Monday.AddHours(3), FormulaWorkspace.Monday.AddHours(3.5)), new Dictionary<Guid, ITraitValue>())]),
        ], "edit", workspace.PersonId));

        Assert.Equal((null, "Send the report"), name.Evaluation);
        // The earlier 1.5 hours plus the new half hour gives 2 hours.
        Assert.Equal((null, TimeSpan.FromHours(2)), time.Evaluation);
        // Fifteen days after Monday is past the literal, so LessThan turns false.
        Assert.Equal((null, false), isDue.Evaluation);
    }
}
