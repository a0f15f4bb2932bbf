using Bunit;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;

namespace Tachyon.Tests.Client;

/// <summary>The actions dialog, as Home's menu shows it.</summary>
[Collection(nameof(BrowserHostTests))]
public sealed class ActionsDialogTests
{
    [Fact]
    public async Task ActionsDialogCommitsACreatedActionWithATypedValue()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var layout = workspace.Render();
        var committed = workspace.ShowAsync(layout, dialogs => dialogs.ShowActionsDialogAsync(workspace.BlazorFramework, workspace.Session));
        var typed = workspace.Context.JSInterop.Setup<string>("blazorMonaco.editor.getValue", _ => true);
        var model = new BlazorMonaco.Editor.TextModel { Id = "formula", Uri = "inmemory://formula.tachyonformula", JsRuntime = workspace.Context.JSInterop.JSRuntime };
        workspace.Context.JSInterop.Setup<BlazorMonaco.Editor.TextModel>("blazorMonaco.editor.createModel", _ => true).SetResult(model);
        workspace.Context.JSInterop.Setup<BlazorMonaco.Editor.TextModel>("blazorMonaco.editor.getModel", _ => true).SetResult(model);

        // Found and clicked again if a render replaces the element in between.
        void Click(string selector) => layout.WaitForAssertion(() => layout.Find(selector).Click(), TimeSpan.FromSeconds(10));
        void Type(bool typing) => layout.WaitForAssertion(() => layout.Find(".formula-typing-switch input").Change(typing), TimeSpan.FromSeconds(10));

        Click("button.actions-add");
        // The write's trait is offered once the dialog's labels name the traits.
        Click(".actions-section .mud-menu button");
        Click(".mud-treeview-item-content");
        Click(".action-write .mud-input-adornment button");
        Type(true);
        async Task TypeAsync(string text)
        {
            typed.SetResult(text);
            await layout.InvokeAsync(() => layout.FindComponent<BlazorMonaco.Editor.StandaloneCodeEditor>().Instance.OnDidChangeModelContent.InvokeAsync(new BlazorMonaco.Editor.ModelContentChangedEvent()));
        }

        // A wrong formula shows its diagnostic, and neither dialog can be confirmed with the value still empty.
        await TypeAsync("Sum(TimeSlices, \"text\")");
        Assert.Equal("No matching overload: “TimeSlices”", layout.Find(".formula-diagnostic").TextContent);
        Assert.NotNull(layout.Find("button.formula-ok").GetAttribute("disabled"));
        Assert.NotNull(layout.Find("button.actions-ok").GetAttribute("disabled"));
        await TypeAsync("\"Done\"");
        // Back to the builder, which takes the typed formula, so the dialog's shared preference for typing is left off.
        Type(false);
        Click("button.formula-ok:not([disabled])");
        Click("button.actions-ok:not([disabled])");

        Assert.True(await committed.WaitAsync(TimeSpan.FromSeconds(10)));
        // The session's actions follow the manager's on their own, not on a render.
        for (var wait = 0; wait < 200 && !workspace.Session.Actions.Any(action => action.Name == "Action 1"); ++wait)
            await Task.Delay(50);
        var write = Assert.Single(Assert.Single(workspace.Session.Actions, action => action.Name == "Action 1").Writes);
        Assert.Equal(workspace.NameTraitId, write.TraitId);
        Assert.Equal("Done", Assert.IsType<FormulaStringNode>(write.Value).Value);
    }
}
