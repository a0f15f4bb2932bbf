using Bunit;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Client;

/// <summary>The timeframe editor dialog, as the views open it for a time slice.</summary>
public sealed class TimeframeTests
{
    [Fact]
    public async Task TimeframeEditorDialogMovesATimeSlicesEnd()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var start = new DateTimeOffset(DateTimeOffset.UtcNow.Date.AddDays(-1).AddHours(9), TimeSpan.Zero);
        Guid assignmentId = Guid.NewGuid(), timeSliceId = Guid.NewGuid();
        await workspace.Core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateAssignments([new Assignment(assignmentId, workspace.WorkItemId, workspace.Session.PerspectivePersonId, new Dictionary<Guid, ITraitValue>())], []),
            new CreateTimeSlices([new TimeSlice(timeSliceId, assignmentId, new(start, start.AddHours(1)), new Dictionary<Guid, ITraitValue>())]),
        ], "time", workspace.Session.PerspectivePersonId));
        var layout = workspace.Render();
        var committed = workspace.ShowAsync(layout, dialogs => dialogs.ShowTimeframeEditorDialogAsync(workspace.BlazorFramework, workspace.Session, timeSliceId, "Edit Time"));

        var bar = layout.WaitForComponent<TimeframeBar>(TimeSpan.FromSeconds(10));
        await layout.InvokeAsync(() => bar.Instance.MoveAsync(timeSliceId, start.ToUnixTimeMilliseconds(), start.AddMinutes(90).ToUnixTimeMilliseconds()));
        layout.WaitForElement("button.timeframe-editor-ok:not([disabled])").Click();

        await committed.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(start.AddMinutes(90), workspace.Core.TryGetTimeSlice(timeSliceId)!.Range.End);
    }
}
