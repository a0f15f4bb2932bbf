/*
 * Checks that a status whose formula compares the time timed against thirty minutes raises an
 * alert on the client session once the fake clock passes that threshold, and that turning alerting
 * off clears the status's flag. The status is applied through the status manager before timing
 * starts. The Alerted handler is attached before the clock moves, so an alert raised during the
 * advance still reaches the test.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Statuses;

namespace Tachyon.Tests.Folios;

public sealed class StatusManagerTests
{
    [Fact]
    public async Task StatusTimedPastADurationAlertsAndStopsWhenTurnedOff()
    {
        await using var workspace = await ManagerWorkspace.OpenAsync(withSession: true);
        var session = workspace.Session!;
        var statusId = Guid.NewGuid();
        // Adds up the range length of each time slice, giving the total time timed on the entity
        // the formula is evaluated against.
        var timed = new FormulaFunctionCallNode(FormulaFunction.Sum, [new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice)), new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength))]);
        var timedPastHalfAnHour = new FormulaFunctionCallNode(FormulaFunction.GreaterThan, [timed, new FormulaTimeSpanNode(TimeSpan.FromMinutes(30))]);
        Assert.True(await workspace.Scope.Resolve<IStatusManager>().ApplyStatusChangesAsync(new StatusChanges([new StatusDefinition(statusId, "Long stretch", timedPastHalfAnHour, null, true)], null, null)));
        // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on whichever
        // thread raises Alerted.
        var alerted = new TaskCompletionSource<ClientSessionAlertedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
        session.Alerted += (_, e) => alerted.TrySetResult(e);

        await session.StartTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), workspace.ReportId);
        // Thirty-one minutes puts the timed total one minute past the thirty-minute bound, so
        // GreaterThan turns true.
        workspace.Time.Advance(TimeSpan.FromMinutes(31));
        // The sixty-second limit makes the test fail rather than hang if no alert comes.
        var alert = await alerted.Task.WaitAsync(TimeSpan.FromSeconds(60));
        Assert.Equal((ClientSessionAlertSource.Status, statusId, "Long stretch"), (alert.Source, alert.StatusId, alert.Name));
        var status = Assert.Single(session.Statuses, status => status.Status.Id == statusId);
        Assert.True(status.IsAlerting);

        await session.SetStatusAlertingAsync(statusId, false);
        Assert.False(status.IsAlerting);
    }
}
