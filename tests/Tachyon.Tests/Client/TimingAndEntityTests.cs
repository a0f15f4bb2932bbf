/*
 * Covers the timing control and the dialogs it meets on the home page. Tests render components
 * inside the workspace's layout or show dialogs through the workspace's helper, then click through
 * MudBlazor markup. They then check the session's timing state or read the created entities back
 * from the core. Many steps wait with WaitForAssertion or polling because the session changes its
 * state on its own context, not on a render.
 */
using Autofac;
using Bunit;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Dialogs;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Dynamo;

namespace Tachyon.Tests.Client;

/// <summary>The timing control and the entity editor dialog, as Home joins them.</summary>
public sealed class TimingAndEntityTests
{
    [Fact]
    public async Task TimingControlStartsAndStopsTiming()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        // The timing control calls this JS module function; bUnit is set up to answer it so the
        // call does not fail.
        workspace.Context.JSInterop.SetupModule(invocation => invocation.Identifier == "meerkat.animateOpacity");
        var layout = workspace.Render(builder =>
        {
            builder.OpenComponent<TimingControl>(0);
            builder.AddComponentParameter(1, nameof(TimingControl.ClientSession), workspace.Session);
            builder.CloseComponent();
        });

        // Opens the switch and picks the work item named Write the report, which the session then
        // reports as the one being timed.
        layout.WaitForElement(".timing-switch").Click();
        layout.WaitForAssertion(() => layout.FindAll(".timing-switch-choice").First(choice => choice.TextContent.Contains("Write the report")).Click(), TimeSpan.FromSeconds(10));
        layout.WaitForAssertion(() => Assert.Equal(workspace.WorkItemId, workspace.Session.TimingWorkItemId), TimeSpan.FromSeconds(10));

        // Stopping returns the control to its idle view and clears the running time slice id.
        layout.WaitForElement(".timing-stop").Click();
        layout.WaitForElement(".timing-idle", TimeSpan.FromSeconds(10));
        Assert.Null(workspace.Session.TimingTimeSliceId);
    }

    [Fact]
    public async Task TimingFormulasDialogTakesALabelOfTextAndOffersItSavedAsAPattern()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        // Installs two timing formulas: a readout summing every time slice's range length, and a
        // label giving the work item's name trait.
        await workspace.Scope.Resolve<ITimingFormulaManager>().ApplyTimingFormulaChangesAsync(new([new(Guid.NewGuid(), TimingFormulaKind.Readout, "Time", new FormulaFunctionCallNode(FormulaFunction.Sum, [new FormulaSubjectNode(new BuiltInTraitSubject(BuiltInType.TimeSlice)), new FormulaFormulaNode(new FormulaIntrinsicValueNode(IntrinsicValue.TimeSliceRangeLength))])),
            new(Guid.NewGuid(), TimingFormulaKind.Label, "Name", new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, workspace.NameTraitId)]))], null, null, null));
        // Polls up to about ten seconds until the session lists the formulas; nothing asserts
        // here, and the later steps fail if the formulas never arrive.
        for (var wait = 0; wait < 200 && workspace.Session.TimingFormulas.Count is 0; ++wait)
            await Task.Delay(50);
        var layout = workspace.Render();
        // The dialog's task is discarded; the test stays in the open dialog.
        _ = workspace.ShowAsync(layout, dialogs => dialogs.ShowTimingFormulasDialogAsync(workspace.BlazorFramework, workspace.Session));
        // The label's formula gives a text, which the formula builder takes for a label.
        layout.WaitForAssertion(() => layout.FindAll(".timing-formula-row .formula-text button").Last().Click(), TimeSpan.FromSeconds(10));
        // Confirms the formula builder once its OK is enabled.
        layout.WaitForAssertion(() => layout.Find(".formula-builder-dialog button.formula-ok:not([disabled])").Click(), TimeSpan.FromSeconds(10));

        // Saves the label's formula as a pattern called Named, then polls until the session lists
        // it.
        layout.WaitForAssertion(() => layout.Find(".timing-formula-save-pattern").Click(), TimeSpan.FromSeconds(10));
        layout.WaitForAssertion(() => layout.Find(".save-pattern-dialog .pattern-name input").Input("Named"), TimeSpan.FromSeconds(10));
        layout.WaitForAssertion(() => layout.Find(".save-pattern-dialog button.pattern-save:not([disabled])").Click(), TimeSpan.FromSeconds(10));
        for (var wait = 0; wait < 200 && !workspace.Session.FormulaPatterns.Any(pattern => pattern.Name == "Named"); ++wait)
            await Task.Delay(50);
        // The label's formula is of no pattern, so its answers start from the patterns offered.
        await layout.InvokeAsync(() => layout.FindAll(".timing-formula-answers").Last().Click());

        // The pattern dialog opened for the answers lists the newly saved pattern.
        Assert.Contains("Named", layout.WaitForElement(".column-pattern-dialog", TimeSpan.FromSeconds(10)).TextContent);
    }

    [Fact]
    public async Task EntityEditorDialogCreatesAWorkItemOnlyOnceItIsNamed()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var layout = workspace.Render();
        // The create dialog's task yields the ids of the entities it created.
        var created = workspace.ShowAsync(layout, dialogs => dialogs.ShowCreateEntityDialogAsync(workspace.BlazorFramework, workspace.Session, new BuiltInEntityScope(BuiltInType.WorkItem)));

        // With no name typed, OK stays disabled.
        layout.WaitForAssertion(() => Assert.True(layout.Find("button.entity-editor-ok").HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        layout.Find(".entity-editor-text input").Input("Plan the week");
        layout.WaitForElement("button.entity-editor-ok:not([disabled])").Click();

        // Exactly one work item is created.
        var workItemId = Assert.Single(await created.WaitAsync(TimeSpan.FromSeconds(10)));
        var workItem = workspace.Core.TryGetWorkItem(workItemId);
        Assert.NotNull(workItem);
        using var name = workspace.Core.QueryTraitValue(workItem, workspace.Core.TryGetTrait(workspace.NameTraitId), scalarMode: QueryScalarMode.First);
        Assert.Equal("Plan the week", name.Value);
    }

    [Fact]
    public async Task EntityEditorDialogCreatesATraitOfTheChosenSubjectAndDataType()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var layout = workspace.Render();
        var created = workspace.ShowAsync(layout, dialogs => dialogs.ShowCreateEntityDialogAsync(workspace.BlazorFramework, workspace.Session, new BuiltInEntityScope(BuiltInType.Trait)));

        // Each pair names a field's data-field attribute and the option to choose in its
        // MudSelect.
        foreach (var (field, choice) in new[] { ("Trait subject", "WorkItem"), ("Trait data type", "Integer") })
        {
            // MudSelect opens its list on a mouse down on its input control, not on a click.
            layout.WaitForAssertion(() => layout.Find($".entity-editor-field[data-field='{field}'] .mud-select .mud-input-control").MouseDown(), TimeSpan.FromSeconds(10));
            // Picks, from the open popover, the option whose trimmed text matches.
            layout.WaitForAssertion(() => layout.FindAll(".mud-popover-open .mud-list-item").First(item => item.TextContent.Trim() == choice).Click(), TimeSpan.FromSeconds(10));
        }
        layout.WaitForAssertion(() => layout.Find("button.entity-editor-ok:not([disabled])").Click(), TimeSpan.FromSeconds(10));

        var trait = workspace.Core.TryGetTrait(Assert.Single(await created.WaitAsync(TimeSpan.FromSeconds(10))))!;
        // The subject is read as an intrinsic value of the trait, the data type from the trait
        // itself.
        using var subject = workspace.Core.QueryIntrinsicValue(trait, IntrinsicValue.TraitSubject, scalarMode: QueryScalarMode.First);
        Assert.Equal((new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.Integer), (subject.Value, trait.DataType));
    }

    [Fact]
    public async Task EntityEditorDialogRefusesAnEndBeforeTheStartOfAnExistingTimeSlice()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        var (timeSliceId, start) = await workspace.CreateTimeSliceAsync();
        var layout = workspace.Render();
        // Modify dialog for the one existing time slice.
        _ = workspace.ShowAsync(layout, dialogs => dialogs.ShowModifyEntitiesDialogAsync(workspace.BlazorFramework, workspace.Session, new BuiltInEntityScope(BuiltInType.TimeSlice), [timeSliceId]));

        // The field takes local time in the short general format, so the UTC start is converted
        // first; 90 minutes after start is a valid end.
        layout.WaitForElement(".range-end input", TimeSpan.FromSeconds(10)).Change(start.AddMinutes(90).ToLocalTime().ToString("g"));
        // Waiting for an enabled OK shows the valid end was accepted before the invalid one is
        // entered.
        layout.WaitForElement("button.entity-editor-ok:not([disabled])", TimeSpan.FromSeconds(10));
        // An end 90 minutes before the start.
        layout.Find(".range-end input").Change(start.AddMinutes(-90).ToLocalTime().ToString("g"));

        // OK turns disabled again, and the start field shows a MudBlazor error.
        layout.WaitForAssertion(() => Assert.True(layout.Find("button.entity-editor-ok").HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        Assert.NotEmpty(layout.FindAll(".range-start .mud-input-error"));
    }
}
