using Bunit;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Client;

/// <summary>The merge time dialog.</summary>
public sealed class MergeTimeTests
{
    [Fact]
    public async Task MergeTimeDialogMergesTwoAdjacentTimeSlices()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var start = new DateTimeOffset(DateTimeOffset.UtcNow.Date.AddDays(-1).AddHours(9), TimeSpan.Zero);
        Guid assignmentId = Guid.NewGuid(), firstId = Guid.NewGuid(), secondId = Guid.NewGuid();
        await workspace.Core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateAssignments([new Assignment(assignmentId, workspace.WorkItemId, workspace.Session.PerspectivePersonId, new Dictionary<Guid, ITraitValue>())], []),
            new CreateTimeSlices([new TimeSlice(firstId, assignmentId, new(start, start.AddHours(1)), new Dictionary<Guid, ITraitValue>()), new TimeSlice(secondId, assignmentId, new(start.AddHours(1), start.AddHours(2)), new Dictionary<Guid, ITraitValue>())]),
        ], "time", workspace.Session.PerspectivePersonId));
        var layout = workspace.Render();
        var merged = workspace.ShowAsync(layout, dialogs => dialogs.ShowMergeTimeDialogAsync(workspace.BlazorFramework, workspace.Session, [firstId, secondId]));

        layout.WaitForElement("button.merge-time-ok:not([disabled])", TimeSpan.FromSeconds(10)).Click();

        Assert.True(await merged.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Null(workspace.Core.TryGetTimeSlice(secondId));
        Assert.Equal(new DateTimeOffsetRange(start, start.AddHours(2)), workspace.Core.TryGetTimeSlice(firstId)!.Range);
    }
}
