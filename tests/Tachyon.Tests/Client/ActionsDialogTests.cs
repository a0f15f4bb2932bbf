using Bunit;
using Tachyon.Client.Components.Dialogs;

namespace Tachyon.Tests.Client;

/// <summary>The actions dialog, as Home's menu shows it.</summary>
public sealed class ActionsDialogTests
{
    [Fact]
    public async Task ActionsDialogCommitsACreatedAction()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var layout = workspace.Render();
        var committed = workspace.ShowAsync(layout, dialogs => dialogs.ShowActionsDialogAsync(workspace.BlazorFramework, workspace.Session));

        layout.WaitForElement("button.actions-add", TimeSpan.FromSeconds(10)).Click();
        layout.WaitForElement("button.actions-ok:not([disabled])", TimeSpan.FromSeconds(10)).Click();

        Assert.True(await committed.WaitAsync(TimeSpan.FromSeconds(10)));
        // The session's actions follow the manager's on their own, not on a render.
        for (var wait = 0; wait < 200 && !workspace.Session.Actions.Any(action => action.Name == "Action 1"); ++wait)
            await Task.Delay(50);
        Assert.Contains(workspace.Session.Actions, action => action.Name == "Action 1");
    }
}
