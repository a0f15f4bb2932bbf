/*
 * Opens the timeframe editor dialog for a time slice the workspace creates and moves the slice's
 * end through the dialog's TimeframeBar component as a drag would. It then confirms and reads the
 * stored range back from the core.
 */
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
        // Yields the new slice's id and its start time.
        var (timeSliceId, start) = await workspace.CreateTimeSliceAsync();
        var layout = workspace.Render();
        var committed = workspace.ShowAsync(layout, dialogs => dialogs.ShowTimeframeEditorDialogAsync(workspace.BlazorFramework, workspace.Session, timeSliceId, "Edit Time"));

        var bar = layout.WaitForComponent<TimeframeBar>(TimeSpan.FromSeconds(10));
        // Arguments are Unix milliseconds: the start stays put and the end becomes 90 minutes
        // after it.
        await layout.InvokeAsync(() => bar.Instance.MoveAsync(timeSliceId, start.ToUnixTimeMilliseconds(), start.AddMinutes(90).ToUnixTimeMilliseconds()));
        layout.WaitForElement("button.timeframe-editor-ok:not([disabled])").Click();

        // Waits up to ten seconds for the dialog's commit before reading the core.
        await committed.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(start.AddMinutes(90), workspace.Core.TryGetTimeSlice(timeSliceId)!.Range.End);
    }
}
