/*
 * Keeps the state behind the AppKit menu bar switch picker and its lazily made view pager.
 * Committing skips the session's stopwatch countdown and then asks the owner to create a new or
 * changed work item. Opening the pager first closes the native switch.
 */
using CodeBeam.MudBlazor.Extensions.Models;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Client.UI;
using Tachyon.Collections;
using Tachyon.Services;
using Tachyon.Services.Views;
using Tachyon.Services.ViewSystem;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// The macOS menu bar switch picker's injected, AppKit presentation state and the shared view pagers used for adding views.
/// </summary>
internal sealed partial class MenuBarSwitchPicker(AppKitBridge appKit, IClientSession clientSession, Action<StopwatchWorkItemCreation> createWorkItem) : IDisposable
{
    private static readonly TimeSpan pagerReleaseDelay = TimeSpan.FromMilliseconds(500);
    private readonly AppKitBridge appKit = appKit;
    private int choiceCount;
    private readonly IClientSession clientSession = clientSession;
    private readonly Action<StopwatchWorkItemCreation> createWorkItem = createWorkItem;
    private bool isCommitting;
    private bool isDisposed;
    private bool isOpen;
    private bool isOpeningPager;
    private bool isPagerReopenRequested;
    private IViewPerspectivePager? pager;
    /// <summary>
    /// The timer is made from the constructing thread's dispatcher, so the picker must be built on
    /// a thread that has one.
    /// </summary>
    private readonly IDispatcherTimer pagerReleaseTimer = Dispatcher.GetForCurrentThread()!.CreateTimer();
    private int pagerVersion;
    private string searchText = string.Empty;
    private Guid? selectedEntityId;

    private async Task CommitAsync(bool isChange)
    {
        // A second commit while one is still awaiting returns at once, as does any commit after
        // disposal.
        if (isDisposed || isCommitting)
            return;
        isCommitting = true;
        selectedEntityId = null;
        isOpeningPager = false;
        isOpen = false;
        try
        {
            // The work item is created only after the countdown skip finishes, and only if the
            // picker was not disposed meanwhile.
            await clientSession.SkipStopwatchCountdownAsync(new PreventBackgroundInsertion(Guid.NewGuid()));
            if (isDisposed)
                return;
            createWorkItem(isChange ? StopwatchWorkItemCreation.Change : StopwatchWorkItemCreation.New);
        }
        finally
        {
            isCommitting = false;
            // isOpen was cleared above, so the menu is refreshed only if something reopened the
            // picker during the await.
            Dispatcher.GetForCurrentThread()!.Dispatch(() =>
            {
                if (isDisposed)
                    return;
                appKit.CloseMenuBarSwitch();
                if (isOpen && !isOpeningPager)
                    appKit.UpdateMenuBarSwitch(GetSwitchMenuData());
            });
        }
    }

    private async Task EnsurePagerAsync()
    {
        if (isDisposed || pager is not null)
            return;
        // A call that arrives while a pager is being created only records a reopen request, which
        // the finally block handles.
        if (isOpeningPager)
        {
            isPagerReopenRequested = true;
            return;
        }
        isOpeningPager = true;
        int pagerVersion = ++this.pagerVersion;
        appKit.CloseMenuBarSwitch();
        pagerReleaseTimer.Stop();
        isPagerReopenRequested = false;
        try
        {
            var pager = await clientSession.CreateViewPagerAsync();

            if (isDisposed)
            {
                pager.Dispose();
                return;
            }
            this.pager = pager;
            pager.Mode = ViewPerspectivePagerMode.Sorted;
            pager.PageSize = 200;
            pager.RecaptureChanges = false;
            if (!string.IsNullOrEmpty(searchText))
                pager.SearchText = searchText;
        }
        finally
        {
            isOpeningPager = false;
            bool shouldReopen = isPagerReopenRequested;
            // This is true when the version changed during the await; for example, this call
            // captured 3 but the field now reads 4.
            bool isStaleResult = pagerVersion != this.pagerVersion;
            isPagerReopenRequested = false;
            if (isDisposed)
                CancelPagerRelease();
            else if (isStaleResult || shouldReopen || isOpen)
                ReevaluatePagerRelease();
        }
    }
}
