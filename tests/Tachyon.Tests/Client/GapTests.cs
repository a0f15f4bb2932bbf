/*
 * Schedules every day nearly in full and records two one-hour slices yesterday with a gap between
 * them. It fills that gap through the gap detector dialog and the fill gaps dialog it opens. It
 * then checks that a fresh detector no longer reports the gap, while the later gap remains.
 */
using Bunit;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Client;

/// <summary>The gap detector dialog and the fill gaps dialog it opens.</summary>
public sealed class GapTests
{
    [Fact]
    public async Task GapDetectorDialogFillsAGap()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var day = new DateTimeOffset(DateTimeOffset.UtcNow.Date.AddDays(-1), TimeSpan.Zero);
        // The window runs from midnight to 23:59, one minute short of a day, so all of yesterday's
        // working hours fall inside the schedule.
        var allDay = new WorkScheduleWindow(TimeSpan.Zero, TimeSpan.FromHours(24) - TimeSpan.FromMinutes(1));
        await workspace.Session.SetWorkScheduleAsync(new WorkSchedule(Enum.GetValues<DayOfWeek>().ToDictionary(dayOfWeek => dayOfWeek, IReadOnlyList<WorkScheduleWindow> (_) => [allDay])));
        Guid assignmentId = Guid.NewGuid();
        // Slices from 9 to 10 and from 11 to 12 leave one gap starting at 10 and another starting
        // at 12.
        await workspace.Core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateAssignments([new Assignment(assignmentId, workspace.WorkItemId, workspace.Session.PerspectivePersonId, new Dictionary<Guid, ITraitValue>())], []),
            new CreateTimeSlices([new TimeSlice(Guid.NewGuid(), assignmentId, new(day.AddHours(9), day.AddHours(10)), new Dictionary<Guid, ITraitValue>()), new TimeSlice(Guid.NewGuid(), assignmentId, new(day.AddHours(11), day.AddHours(12)), new Dictionary<Guid, ITraitValue>())]),
        ], "time", workspace.Session.PerspectivePersonId));
        var layout = workspace.Render();
        // The dialog's task is wrapped into a Task<bool> for ShowAsync; it should stay incomplete,
        // because nothing closes the detector.
        var closed = workspace.ShowAsync(layout, async dialogs => { await dialogs.ShowGapDetectorDialogAsync(workspace.BlazorFramework, workspace.Session); return true; });

        // A gap's row text starts with its local day and start time followed by a dash, so
        // matching that text picks out the 10:00 gap.
        var gapText = $"{day.AddHours(10).ToLocalTime():ddd d MMM} {day.AddHours(10).ToLocalTime():t} –";
        layout.WaitForAssertion(() => layout.FindAll(".detected-gap").First(gap => gap.TextContent.Contains(gapText)).QuerySelector("input")!.Change(true), TimeSpan.FromSeconds(10));
        layout.WaitForAssertion(() => layout.Find("button.gap-detector-fill:not([disabled])").Click(), TimeSpan.FromSeconds(10));
        layout.WaitForAssertion(() => layout.FindAll(".fill-gaps-subject")[0].Click(), TimeSpan.FromSeconds(10));
        layout.WaitForAssertion(() => layout.Find("button.fill-gaps-ok:not([disabled])").Click(), TimeSpan.FromSeconds(10));

        layout.WaitForAssertion(() => Assert.DoesNotContain(layout.FindAll(".detected-gap"), gap => gap.TextContent.Contains(gapText)), TimeSpan.FromSeconds(10));
        using var detector = await workspace.Session.StartDetectingGapsAsync();
        await detector.Initialization;
        // A newly started detector recomputes gaps from stored data, so this shows that the fill
        // was saved, not only rerendered.
        Assert.DoesNotContain(detector.Gaps, gap => gap.Range.Start == day.AddHours(10));
        Assert.Contains(detector.Gaps, gap => gap.Range.Start == day.AddHours(12));
        Assert.False(closed.IsCompleted);
    }
}
