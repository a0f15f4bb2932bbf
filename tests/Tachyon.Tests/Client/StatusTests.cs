/*
 * Tests the statuses editing path. One test adds an alerting status through the statuses dialog,
 * gives it a formula through the session's statuses editor, and starts timing until the session
 * raises Alerted for it. The other checks that a status formula's typed text accepts both a
 * boolean and a string literal.
 */
using Bunit;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Tests.Client;

/// <summary>The statuses dialog, as Home's menu opens it.</summary>
public sealed class StatusTests
{
    [Fact]
    public async Task StatusesDialogMakesAnAlertingStatusThatAlertsWhenItTurnsTrue()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        // Every alert the session raises is collected so the end of the test can look for the
        // status by name.
        var alerts = new List<ClientSessionAlertedEventArgs>();
        workspace.Session.Alerted += (_, e) => alerts.Add(e);
        var layout = workspace.Render();
        // The dialog is shown through the workspace's helper; its task yields whether the dialog
        // committed.
        var committed = workspace.ShowAsync(layout, dialogs => dialogs.ShowStatusesDialogAsync(workspace.BlazorFramework, workspace.Session));

        layout.WaitForElement("button.statuses-add", TimeSpan.FromSeconds(10)).Click();
        layout.WaitForElement(".status-name input").Input("Over budget");
        // Ticks the alerting box before OK, which the later IsAlertingByDefault check relies on.
        layout.Find(".status-alerting input").Change(true);
        layout.WaitForElement("button.statuses-ok:not([disabled])").Click();
        Assert.True(await committed.WaitAsync(TimeSpan.FromSeconds(10)));

        // A second editor reads the statuses back; Initialization must finish before Statuses is
        // read.
        using var editor = await workspace.Session.StartEditingStatusesAsync();
        await editor.Initialization;
        var status = Assert.Single(editor.Statuses, status => status.Name == "Over budget");
        Assert.True(status.IsAlertingByDefault);
        // The status turns true once more than a second has been timed.
        var timed = new FormulaFunctionCallNode(FormulaFunction.Sum, [new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice)), new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength))]);
        // The status is true when that sum exceeds one second; timing the workspace's work item
        // then makes it true after a short wait.
        status.Formula.Value = new FormulaFunctionCallNode(FormulaFunction.GreaterThan, [timed, new FormulaTimeSpanNode(TimeSpan.FromSeconds(1))]);
        Assert.True(await editor.CommitAsync());
        await workspace.Session.StartTimingAsync(new BuiltInEntityScope(BuiltInType.WorkItem), workspace.WorkItemId);
        // Polls up to ten seconds for an alert carrying the status's name.
        await WaitUntil(() => alerts.Any(alert => alert.Name == "Over budget"));
    }

    [Fact]
    public async Task StatusTakesATypedValueOfAnyKindItShows()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        using var editor = await workspace.Session.StartEditingStatusesAsync();
        await editor.Initialization;
        using var labels = new FormulaLabels(workspace.Session);
        await labels.InitializeAsync();
        // The formula starts as the boolean false and is then typed as text with the labels.
        var text = editor.CreateStatus("Working", new FormulaBooleanNode(false)).Formula.StartTyping(labels);
        Assert.True(text.Parse("True").IsValid);
        Assert.True(text.Parse("\"Working\"").IsValid);
    }

    /// <summary>
    /// Checks the condition every 50 ms and fails with "no alert" once 10000 ms have been counted,
    /// about 200 waits.
    /// </summary>
    static async Task WaitUntil(Func<bool> condition)
    {
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < 10000, "no alert");
            await Task.Delay(50);
        }
    }
}
