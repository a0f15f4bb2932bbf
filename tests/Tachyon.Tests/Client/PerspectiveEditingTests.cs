/*
 * Drives the view perspective control through bUnit against a freshly opened client workspace.
 * Each test seeds data with a Dynamo transaction or a session editor, then renders the control
 * inside the main layout for the selection view of one built-in type. It then clicks through the
 * control's markup. Results are checked either in the rendered rows or in the core's graph. The
 * session updates that graph on its own context, so graph reads go through a polling wait rather
 * than a render assertion.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Components.Layout;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Tests.Client;

/// <summary>The view perspective control's jobs on its entries: create, merge and act, as Home shows it.</summary>
public sealed class PerspectiveEditingTests
{
    /// <summary>
    /// Empty trait values, shared by every entity the tests create without traits of their own.
    /// </summary>
    static readonly Dictionary<Guid, ITraitValue> none = [];

    /// <summary>
    /// Finds the perspective whose view is a selection over the given built-in type and renders the
    /// control for it inside the workspace's layout. It then waits up to ten seconds until exactly
    /// rows entry rows are shown, so callers start from a loaded table.
    /// </summary>
    static IRenderedComponent<MainLayout> Show(ClientWorkspace workspace, BuiltInType type, int rows)
    {
        // First throws if the session lists no selection view for that type.
        var perspective = workspace.Session.ViewPerspectives.First(perspective => perspective.View.Kind.Value is SelectionViewKind { EntityScope: BuiltInEntityScope scope } && scope.BuiltInType == type);
        var layout = workspace.Render(builder =>
        {
            builder.OpenComponent<ViewPerspectiveControl>(0);
            builder.AddComponentParameter(1, nameof(ViewPerspectiveControl.ClientSession), workspace.Session);
            builder.AddComponentParameter(2, nameof(ViewPerspectiveControl.Perspective), perspective);
            builder.CloseComponent();
        });
        layout.WaitForAssertion(() => Assert.Equal(rows, layout.FindAll("tbody tr.entry").Count), TimeSpan.FromSeconds(10));
        return layout;
    }

    /// <summary>
    /// Selects the first two rows with a plain click on the first, then a shift-click on the
    /// second. Rows are looked up again for the second click because the first click's render may
    /// replace the elements.
    /// </summary>
    static void SelectTwo(IRenderedComponent<MainLayout> layout)
    {
        layout.FindAll("tbody tr.entry")[0].Click();
        layout.FindAll("tbody tr.entry")[1].Click(new MouseEventArgs { ShiftKey = true });
    }

    /// <summary>
    /// Retries finding and clicking the selector for up to ten seconds, covering buttons that
    /// appear or become enabled only after a later render.
    /// </summary>
    static void Click(IRenderedComponent<MainLayout> layout, string selector) =>
        layout.WaitForAssertion(() => layout.Find(selector).Click(), TimeSpan.FromSeconds(10));

    /// <summary>Waits for the session's own change, which it makes on its context, not on a render.</summary>
    static async Task WaitForAsync(Func<bool> done)
    {
        // At most 200 polls 50 ms apart, about ten seconds; the final Assert turns a timeout into
        // a test failure.
        for (var wait = 0; wait < 200 && !done(); ++wait)
            await Task.Delay(50);
        Assert.True(done());
    }

    [Fact]
    public async Task CreatesAWorkItemFromTheCreateShortcutsEntryPoint()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        // The workspace starts with one work item, so one row is expected before creating.
        var layout = Show(workspace, BuiltInType.WorkItem, 1);

        // The returned task is discarded rather than awaited; the test instead fills in and
        // confirms the editor that the call opens.
        _ = layout.InvokeAsync(() => layout.FindComponent<ViewPerspectiveControl>().Instance.CreateAsync());
        layout.WaitForElement(".entity-editor-text input", TimeSpan.FromSeconds(10)).Input("Plan the week");
        Click(layout, "button.entity-editor-ok:not([disabled])");

        // A second row beside the existing one shows that the create went through.
        layout.WaitForAssertion(() => Assert.Equal(2, layout.FindAll("tbody tr.entry").Count), TimeSpan.FromSeconds(10));
        Assert.Contains("Plan the week", layout.Find("tbody").TextContent);
    }

    [Fact]
    public async Task MergesTwoSelectedTimeSlices()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        // Yesterday at 09:00 UTC, so the two slices cover 09:00–10:00 and 10:00–11:00 and meet end
        // to start; merged, the first should span 09:00–11:00.
        var start = new DateTimeOffset(DateTimeOffset.UtcNow.Date.AddDays(-1).AddHours(9), TimeSpan.Zero);
        Guid assignmentId = Guid.NewGuid(), firstId = Guid.NewGuid(), secondId = Guid.NewGuid();
        // The assignment links the workspace's work item to the session's person, and both slices
        // hang off it.
        await workspace.Core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateAssignments([new Assignment(assignmentId, workspace.WorkItemId, workspace.Session.PerspectivePersonId, none)], []),
            new CreateTimeSlices([new TimeSlice(firstId, assignmentId, new(start, start.AddHours(1)), none), new TimeSlice(secondId, assignmentId, new(start.AddHours(1), start.AddHours(2)), none)]),
        ], "time", workspace.Session.PerspectivePersonId));
        var layout = Show(workspace, BuiltInType.TimeSlice, 2);

        SelectTwo(layout);
        Click(layout, "button.merge-selected");
        Click(layout, "button.merge-time-ok:not([disabled])");

        // The merge is one transaction; the test reads the graph while it applies.
        await WaitForAsync(() => workspace.Core.TryGetTimeSlice(secondId) is null && workspace.Core.TryGetTimeSlice(firstId)!.Range == new DateTimeOffsetRange(start, start.AddHours(2)));
    }

    [Fact]
    public async Task InvokesAnActionOnTwoSelectedRowsAndShowsItsResult()
    {
        await using var workspace = await ClientWorkspace.OpenAsync();
        Guid statusTraitId = Guid.NewGuid(), otherId = Guid.NewGuid();
        await workspace.Core.ApplyTransactionAsync(new DynamoTransaction(
        [
            new CreateTraits([new Trait(statusTraitId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.SingleLineText, none)]),
            new CreateWorkItems([new WorkItem(otherId, new Dictionary<Guid, ITraitValue> { [workspace.NameTraitId] = new StringTraitValue(DataType.SingleLineText, "Read the mail") })]),
        ], "work", workspace.Session.PerspectivePersonId));
        var actions = await workspace.Session.StartEditingActionsAsync();
        // A row action on work items that writes the constant text Done into the new status trait;
        // the trait id comes from the transaction above.
        actions.CreateAction("Mark Done", new BuiltInEntityScope(BuiltInType.WorkItem), new ActionTarget { Kind = ActionTargetKind.Row }).CreateWrite(statusTraitId, new FormulaStringNode("Done"));
        Assert.True(await actions.CommitAsync());
        // The session's action list may not hold the new action as soon as the commit returns, so
        // it is polled before the menu is opened.
        await WaitForAsync(() => workspace.Session.Actions.Any(action => action.Name == "Mark Done"));
        // The workspace's own work item plus the one named Read the mail.
        var layout = Show(workspace, BuiltInType.WorkItem, 2);

        SelectTwo(layout);
        // Opens the actions menu, picks its item, then confirms the question dialog; each click
        // waits for the element it needs.
        Click(layout, ".actions-menu button");
        Click(layout, ".action-item");
        Click(layout, "button.question-yes");

        // The info dialog reports how many of the selected work items were written.
        layout.WaitForAssertion(() => Assert.Contains("Wrote 2 of 2 work items.", layout.Find(".info-dialog").TextContent), TimeSpan.FromSeconds(10));
        Assert.All(new[] { workspace.WorkItemId, otherId }, workItemId =>
        {
            // Reads each item's status back from the core with the first scalar; the result is
            // disposed once checked.
            using var status = workspace.Core.QueryTraitValue(workspace.Core.TryGetWorkItem(workItemId), workspace.Core.TryGetTrait(statusTraitId), scalarMode: QueryScalarMode.First);
            Assert.Equal("Done", status.Value);
        });
    }
}
