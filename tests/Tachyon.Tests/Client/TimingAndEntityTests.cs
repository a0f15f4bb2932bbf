using Bunit;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Client;

/// <summary>The timing control and the entity editor dialog, as Home joins them.</summary>
public sealed class TimingAndEntityTests
{
    [Fact]
    public async Task TimingControlStartsAndStopsTiming()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        workspace.Context.JSInterop.SetupModule(invocation => invocation.Identifier == "meerkat.animateOpacity");
        var layout = workspace.Render(builder =>
        {
            builder.OpenComponent<TimingControl>(0);
            builder.AddComponentParameter(1, nameof(TimingControl.ClientSession), workspace.Session);
            builder.CloseComponent();
        });

        layout.WaitForElement(".timing-switch").Click();
        layout.WaitForAssertion(() => layout.FindAll(".timing-switch-choice").First(choice => choice.TextContent.Contains("Write the report")).Click(), TimeSpan.FromSeconds(10));
        layout.WaitForAssertion(() => Assert.Equal(workspace.WorkItemId, workspace.Session.TimingWorkItemId), TimeSpan.FromSeconds(10));

        layout.WaitForElement(".timing-stop").Click();
        layout.WaitForElement(".timing-idle", TimeSpan.FromSeconds(10));
        Assert.Null(workspace.Session.TimingTimeSliceId);
    }

    [Fact]
    public async Task EntityEditorDialogCreatesAWorkItemOnlyOnceItIsNamed()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var layout = workspace.Render();
        var created = workspace.ShowAsync(layout, dialogs => dialogs.ShowCreateEntityDialogAsync(workspace.BlazorFramework, workspace.Session, new BuiltInEntityScope(BuiltInType.WorkItem)));

        layout.WaitForAssertion(() => Assert.True(layout.Find("button.entity-editor-ok").HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        layout.Find(".entity-editor-text input").Input("Plan the week");
        layout.WaitForElement("button.entity-editor-ok:not([disabled])").Click();

        var workItemId = Assert.Single(await created.WaitAsync(TimeSpan.FromSeconds(10)));
        var workItem = workspace.Core.TryGetWorkItem(workItemId);
        Assert.NotNull(workItem);
        using var name = workspace.Core.QueryTraitValue(workItem, workspace.Core.TryGetTrait(workspace.NameTraitId), scalarMode: QueryScalarMode.First);
        Assert.Equal("Plan the week", name.Value);
    }
}
