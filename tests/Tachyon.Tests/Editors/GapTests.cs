/*
 * Checks that a gap detector, opened through a factory resolved from the workspace scope, finds
 * the one uncovered span between the workspace's two slices inside a Monday-morning schedule. It
 * then checks that filling that span commits one slice over exactly that range, assigned to the
 * other work item, after which the same detector lists no gaps.
 */
using Autofac;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Tests.Editors;

/// <summary>
/// Gap detection against a work schedule, and filling, opened from the workspace scope as registered.
/// </summary>
public class GapTests
{
    /// <summary>
    /// One window from 9 to 12 on Mondays, and no windows on any other day.
    /// </summary>
    static readonly WorkSchedule mondayMorning = new(new Dictionary<DayOfWeek, IReadOnlyList<WorkScheduleWindow>> { [DayOfWeek.Monday] = [new(TimeSpan.FromHours(9), TimeSpan.FromHours(12))] });

    [Fact]
    public async Task FindsTheHoleBetweenTwoSlicesAndFillsItWithAWorkItem()
    {
        await using var workspace = await EditorWorkspace.CreateAsync();
        using var detector = workspace.Scope.Resolve<Func<GapDetectorOptions, IGapDetector>>()(new() { PersonId = workspace.PersonId, Schedule = mondayMorning, Days = 1 });
        await detector.Initialization;

        var gap = Assert.Single(detector.Gaps);
        Assert.Equal(new DateTimeOffsetRange(EditorWorkspace.Monday.AddHours(1), EditorWorkspace.Monday.AddHours(2)), gap.Range);
        Assert.Equal(workspace.FirstSliceId, gap.PreviousTimeSliceId);
        Assert.Equal(workspace.SecondSliceId, gap.NextTimeSliceId);

        using var filler = await detector.StartFillingAsync([gap]);
        filler.SetSubject(new BuiltInEntityScope(BuiltInType.WorkItem), workspace.OtherWorkItemId);
        var ids = await filler.CommitAsync("fill");

        var filled = workspace.Core.TryGetTimeSlice(Assert.Single(ids));
        Assert.Equal(gap.Range, filled.Range);
        Assert.Equal(workspace.OtherWorkItemId, filled.Assignment.WorkItem.Id);
        // The same detector is read again after the fill commits, so its gap list is expected to
        // update without reopening it.
        Assert.Empty(detector.Gaps);
    }
}
