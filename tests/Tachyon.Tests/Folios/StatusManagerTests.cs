using Autofac;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Statuses;

namespace Tachyon.Tests.Folios;

public sealed class StatusManagerTests
{
    [Fact]
    public async Task StatusTimedPastADurationAlertsAndStopsWhenTurnedOff()
    {
        await using var workspace = await ManagerWorkspace.OpenAsync();
        var manager = workspace.Scope.Resolve<IStatusManager>();
        var statusId = Guid.NewGuid();
        var timed = new FormulaFunctionCallNode(FormulaFunction.Sum, [new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice)), new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength))]);
        var timedPastHalfAnHour = new FormulaFunctionCallNode(FormulaFunction.GreaterThan, [timed, new FormulaTimeSpanNode(TimeSpan.FromMinutes(30))]);
        Assert.True(await manager.ApplyStatusChangesAsync(new StatusChanges([new StatusDefinition(statusId, "Long stretch", timedPastHalfAnHour, null, true)], null, null)));
        using var personStatuses = await manager.OpenPersonStatusesAsync(workspace.PersonId);
        var status = Assert.Single(personStatuses.Statuses);
        Assert.False(status.IsAlerting);

        await workspace.StartTimingAsync(workspace.ReportId);
        var ticked = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        workspace.Core.TimingSlicesTick += (_, _) => ticked.TrySetResult();
        workspace.Time.Advance(TimeSpan.FromMinutes(31));
        await ticked.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.True(status.IsAlerting);

        Assert.True(await manager.SetPersonStatusAlertingAsync(workspace.PersonId, statusId, false));
        Assert.False(status.IsAlerting);
    }
}
