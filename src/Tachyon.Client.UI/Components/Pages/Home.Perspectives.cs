using MudBlazor;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Pages {
    // The views of the workspace as Home shows them: the list of the person's view perspectives, the one shown,
    // creating, editing, duplicating and deleting a view, and exporting them to Excel.
    public partial class Home {

        /// <summary>
        /// The kinds of entities a new view lists.
        /// </summary>
        static readonly IReadOnlyList<(BuiltInType BuiltInType, string Name)> createViewTypes = [(BuiltInType.WorkItem, "Work Items"), (BuiltInType.Person, "People"), (BuiltInType.TimeSlice, "Time Slices"), (BuiltInType.Assignment, "Assignments")];

        /// <summary>
        /// Creates a view of the entities of the type, and shows it once it is listed.
        /// </summary>
        async Task HandleCreateViewOnClickAsync(BuiltInType builtInType)
        {
            if (clientSession is not { } session || await DialogService.ShowCreateViewDialogAsync(BlazorFramework, session, new BuiltInEntityScope(builtInType)) is not { } viewId)
                return;
            ShowView(viewId);
        }

        Task HandleDeleteViewOnClickAsync() => ContextViewAsync(async (session, perspective) =>
        {
            if (await DialogService.ShowMessageBox("Delete View", $"Delete the view “{perspective.View.Name}” for everyone?", yesText: "Delete", cancelText: "Cancel") is not true)
                return;
            if (ReferenceEquals(selectedViewPerspective, perspective))
                selectedViewPerspective = null;
            await session.DeleteViewAsync(perspective.View.Id);
        });

        Task HandleDuplicateViewOnClickAsync() => ContextViewAsync(async (session, perspective) =>
        {
            if (await DialogService.ShowDuplicateViewDialogAsync(BlazorFramework, session, perspective.View.Id) is { } viewId)
                ShowView(viewId);
        });

        Task HandleExportToExcelOnClickAsync() =>
            clientSession is { } session ? DialogService.ShowExportToExcelDialogAsync(BlazorFramework, session, workspaceName ?? "Workspace") : Task.CompletedTask;

        Task HandleModifyViewOnClickAsync() => ContextViewAsync(async (session, perspective) =>
            await DialogService.ShowModifyViewDialogAsync(BlazorFramework, session, perspective.View.Id));

        void HandleSelectedViewPerspectiveChanged(IViewPerspective? perspective)
        {
            if (perspective is not null)
                (selectedViewPerspective, isDashboardShown) = (perspective, false);
        }

        void HandleShowPerspective(IViewPerspective perspective) => (selectedViewPerspective, isDashboardShown) = (perspective, false);

        /// <summary>
        /// Whether the dashboard is shown in place of a perspective.
        /// </summary>
        bool isDashboardShown;

        void HandleDashboardOnClick() => (selectedViewPerspective, isDashboardShown) = (null, true);

        /// <summary>
        /// Opens the views menu for the view right-clicked.
        /// </summary>
        async Task HandleViewsContextMenuAsync(MouseEventArgs e)
        {
            if (contextViewPerspective is not null && viewsMenu is not null)
                await viewsMenu.OpenMenuAsync(e);
        }

        /// <summary>
        /// Acts on the view right-clicked, then lets go of it.
        /// </summary>
        async Task ContextViewAsync(Func<IClientSession, IViewPerspective, Task> act)
        {
            if (clientSession is { } session && contextViewPerspective is { } perspective)
                await act(session, perspective);
            contextViewPerspective = null;
        }

        /// <summary>
        /// Shows the view with the id once the session lists its perspective.
        /// </summary>
        void ShowView(Guid viewId)
        {
            InvokeAsync(async () =>
            {
                for (var attempt = 0; attempt < 50 && clientSession is { } session; attempt++)
                {
                    if (session.ViewPerspectives.FirstOrDefault(perspective => perspective.View.Id == viewId) is { } perspective)
                    {
                        selectedViewPerspective = perspective;
                        StateHasChanged();
                        return;
                    }
                    await Task.Delay(100);
                }
            }).Forget();
        }
    }

    /// <summary>
    /// The items of Home's views tree, rendered from this component's second render on. After its first render MudBlazor's
    /// tree goes through its items and renders each again, which renders whatever waits to render too: Home, when a
    /// perspective of the session just opened has arrived, and the items Home adds then change the tree's while it goes
    /// through them. Rendered inside the tree, this renders after it, so the tree has no items yet to go through.
    /// </summary>
    public sealed class ViewsTreeItems : ComponentBase {
        bool isShown;

        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (isShown)
                builder.AddContent(0, ChildContent);
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                isShown = true;
                StateHasChanged();
            }
        }
    }
}
