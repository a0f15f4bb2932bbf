using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

#pragma warning disable BL0006

public partial class TimingSwitchPicker : ComponentBase, IDisposable
{
    static readonly TimeSpan pagerReleaseDelay = TimeSpan.FromMinutes(1);

    bool areParametersSet;
    List<Choice> choices;
    ElementReference choicesContainer;
    string errorText;
    bool isCommitting;
    bool isDisposed;
    bool isOpen;
    bool isOpeningPager;
    bool isPagerReopenRequested;
    bool isScrollRequested;
    IViewPerspectivePager? pager;
    CancellationTokenSource? pagerReleaseCancellationTokenSource;
    int pagerVersion;
    MudTextField<string> searchField;
    string searchText;
    Guid? selectedEntityId;
    IClientSession? subscribedClientSession;

    [Parameter]
    public IClientSession ClientSession { get; set; }

    [Parameter]
    public EventCallback<StopwatchWorkItemCreation> CreateWorkItem { get; set; }

    [Inject]
    IJSRuntime JSRuntime { get; set; }

    async Task CommitAsync(bool isChange)
    {
        // A click that arrives while an earlier change is still being committed is dropped, so
        // entity changes cannot overlap; a non-change commit always proceeds.
        if (isChange && isCommitting)
            return;
        isCommitting = isChange;
        try
        {
            await TimingSwitch.SetEntityIdAsync(ClientSession.Context, selectedEntityId);
        }
        finally
        {
            // Cleared in finally so a failed commit does not block every later change.
            isCommitting = false;
        }
    }

    async Task EnsurePagerAsync()
    {
        if (ClientSession is null || pager is not null)
            return;
        // The create call is awaited, so another call may have set the pager meanwhile; the first
        // pager assigned wins and a later one is not stored.
        var localPager = await ClientSession.Views.PerspectiveOf<Timing>().CreatePagerAsync(limit: 300, wraps: false);
        if (pager is null)
            pager = localPager;
    }

    async Task HandleChoiceOnClickAsync(Choice choice)
    {
        errorText = string.Empty;
        selectedEntityId = choice.EntityId;
        await CommitAsync(isChange: true);
        StateHasChanged();
    }

    async Task HandleChoiceOnDoubleClickAsync(Choice choice)
    {
        await HandleChoiceOnClickAsync(choice);
        // The click handler has already committed the choice, so the double click only closes the
        // picker.
        isOpen = false;
    }

    async Task HandleCreateOnClickAsync()
    {
        // A blank search never creates an item; Enter uses the same check.
        if (string.IsNullOrWhiteSpace(searchText))
            return;
        var error = await InLiveContext(liveContext => TimingSwitch.SetValueAsOfNewTimingAsync(liveContext, searchText));
        // On error the picker stays open with the search text kept so it can be corrected.
        if (error is not null)
        {
            errorText = error;
            return;
        }
        await CreateWorkItem.InvokeAsync();
        searchText = string.Empty;
        isOpen = false;
    }

    async Task HandleSearchOnKeyDownAsync(KeyboardEventArgs e)
    {
        if (e.Key != "Enter" || string.IsNullOrWhiteSpace(searchText))
            return;
        // A case-insensitive exact match selects the existing item instead of creating a
        // duplicate.
        var exactChoice = choices.FirstOrDefault(c => string.Equals(c.Text, searchText, StringComparison.CurrentCultureIgnoreCase));
        if (exactChoice is not null)
            await HandleChoiceOnClickAsync(exactChoice);
        else
            await HandleCreateOnClickAsync();
        isOpen = false;
    }

    async Task HandleSwitchOnClickAsync()
    {
        if (!isOpen)
        {
            await OpenAsync();
            return;
        }
        isOpen = false;
        await Task.CompletedTask;
    }

    async Task HandleViewOnClickAsync(Guid viewId)
    {
        var view = await InLiveContext(liveContext => liveContext.Views.WithViewIdAsync(viewId));
        if (view is null)
            errorText = "That view is no longer available because it either moved or was deleted.";
        else
            await ClientSession.Views.OpenAsync(view);
        StateHasChanged();
        // Runs after the error or the open view has been rendered.
        await pager.SeekOrReleaseGroupAsync();
    }

    public async Task OpenAsync()
    {
        searchText = string.Empty;
        isOpen = true;
        await OpenPagerAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            // Subscribed once on first render and the session remembered so that the same instance
            // is the one later unsubscribed.
            ClientSession.ContextPropertyChanged += ClientSession_ContextPropertyChanged;
            subscribedClientSession = ClientSession;
        }

        if (isScrollRequested)
        {
            isScrollRequested = false;
            await JSRuntime.InvokeVoidAsync("window.tachyon.scrollToCaptionInRowGroupContainer", choicesContainer);
        }

        // Set when the idle pager was released; reopening here happens after the render that
        // follows the release.
        if (isPagerReopenRequested)
        {
            isPagerReopenRequested = false;
            await OpenPagerAsync();
        }
    }

    /// <summary>
    /// Releases the pager after one minute unless the picker has been reopened or the token
    /// cancelled; any exception ends the wait quietly.
    /// </summary>
    async Task ReleasePagerLaterAsync(CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(pagerReleaseDelay, cancellationToken);
            // Checked again after the delay because cancellation may race with its completion.
            if (cancellationToken.IsCancellationRequested)
                return;
            // An open picker keeps its pager, and a pager already released is not disposed twice.
            if (isOpen || pager is null)
                return;
            await pager.DisposeAsync();
            pager = null;
            isPagerReopenRequested = true;
            StateHasChanged();
        }
        catch (OperationCanceledException) { }
        catch (ObjectDisposedException) { }
        catch (Exception) { }
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        var oldClientSession = ClientSession;

        parameters.SetParameterProperties(this);

        // Only a different session instance triggers a render; other parameter updates are
        // absorbed.
        if (areParametersSet && ReferenceEquals(ClientSession, oldClientSession))
            return Task.CompletedTask;

        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }

    sealed record Choice(Guid EntityId, string Text, bool IsTimed);
}
