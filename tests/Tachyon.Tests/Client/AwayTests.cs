/*
 * Drives the welcome-back dialog over a workspace whose session has left and returned. It then
 * checks that assigning the away span to a subject clears the session's away state and its pending
 * report.
 */
using Bunit;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;

namespace Tachyon.Tests.Client;

/// <summary>The welcome-back dialog, as Home shows it once the person returns.</summary>
public sealed class AwayTests
{
    [Fact]
    public async Task WelcomeBackDialogResolvesAnAway()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var returned = DateTimeOffset.Now;
        // Leaving two hours before the return gives the dialog an away span to resolve.
        await workspace.Session.LeaveAsync(returned.AddHours(-2), AwayReason.Idle);
        await workspace.Session.ReturnAsync(returned);
        var layout = workspace.Render();
        var resolved = workspace.ShowAsync(layout, dialogs => dialogs.ShowWelcomeBackDialogAsync(workspace.BlazorFramework, workspace.Session));

        layout.WaitForElement(".welcome-back-assign", TimeSpan.FromSeconds(10)).Click();
        // WaitForAssertion retries the lookup, so the first subject is clicked once the list has
        // rendered.
        layout.WaitForAssertion(() => layout.FindAll(".welcome-back-subject")[0].Click(), TimeSpan.FromSeconds(10));
        layout.WaitForElement("button.welcome-back-ok:not([disabled])").Click();

        Assert.True(await resolved.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Null(workspace.Session.Away);
        Assert.False(workspace.Session.IsAwayReportPending);
    }
}
