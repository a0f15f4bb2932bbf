/*
 * Blazor picker that switches what the client session is timing. It opens a pager over the
 * session's switch view, lists the pager's entries as searchable choices, and starts or changes
 * timing when a choice is clicked. Search text with no exact match becomes a new work item request
 * through the CreateWorkItem callback. The pager outlives each opening: Close schedules its
 * release after pagerReleaseDelay, and opening again cancels that release. Session property
 * changes arrive through a handler subscribed after the first render and removed in Dispose, and
 * they are run on the component's dispatcher.
 */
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
    /// <summary>
    /// How long a closed picker keeps its pager before ReleasePagerLaterAsync disposes it.
    /// </summary>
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
    /// <summary>
    /// Entity to commit: a clicked choice, or the session's timed work item when the pager opens.
    /// </summary>
    Guid? selectedEntityId;
    /// <summary>
    /// The session whose PropertyChanged is handled, kept so Dispose unsubscribes from that same
    /// instance even if the ClientSession parameter later changes.
    /// </summary>
    IClientSession? subscribedClientSession;

    [Parameter]
    public IClientSession ClientSession { get; set; }

    [Parameter]
    public EventCallback<StopwatchWorkItemCreation> CreateWorkItem { get; set; }

    [Inject]
    IJSRuntime JSRuntime { get; set; }

    async Task CommitAsync(bool isChange)
    {
        // While a change is in flight, further clicks return at once, so two timing requests never
        // overlap.
        if (isChange && isCommitting)
            return;
        isCommitting = isChange;
        try
        {
            // Nothing is committed until a choice is selected and a pager exists, because the
            // scope comes from the pager's view. Without an open time slice, timing starts;
            // otherwise the running timing is changed.
            if (selectedEntityId is { } entityId && pager is not null)
                await (ClientSession.TimingTimeSliceId is null ? ClientSession.StartTimingAsync(ScopeOf(pager.Perspective.View), entityId) : ClientSession.ChangeTimingAsync(ScopeOf(pager.Perspective.View), entityId));
        }
        finally
        {
            isCommitting = false;
        }
    }

    async Task EnsurePagerAsync()
    {
        if (ClientSession is null || pager is not null)
            return;
        var localPager = await ClientSession.OpenSwitchPagerAsync();
        // Another call may have stored a pager while this one awaited; the first one stored is
        // kept.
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
        isOpen = false;
    }

    async Task HandleCreateOnClickAsync()
    {
        if (string.IsNullOrWhiteSpace(searchText))
            return;
        // ViewId is null when there is no pager.
        await CreateWorkItem.InvokeAsync(new() { Name = searchText, ViewId = pager?.Perspective.View.Id });
        searchText = string.Empty;
        isOpen = false;
    }

    async Task HandleSearchOnKeyDownAsync(KeyboardEventArgs e)
    {
        if (e.Key != "Enter" || string.IsNullOrWhiteSpace(searchText))
            return;
        // Enter picks the choice whose text equals the search, ignoring case, and closes the list;
        // otherwise the text becomes a new work item.
        var exactChoice = choices.FirstOrDefault(c => string.Equals(c.Text, searchText, StringComparison.CurrentCultureIgnoreCase));
        if (exactChoice is not null)
        {
            await HandleChoiceOnClickAsync(exactChoice);
            isOpen = false;
        }
        else
            await HandleCreateOnClickAsync();
    }

    async Task HandleSwitchOnClickAsync()
    {
        if (!isOpen)
        {
            await OpenAsync();
            return;
        }
        // This only hides the list; unlike Close, it does not schedule the pager's release.
        isOpen = false;
        await Task.CompletedTask;
    }

    async Task HandleViewOnClickAsync(Guid viewId)
    {
        // The view may have been moved or deleted since the list was rendered, so its id is
        // checked against the session's current perspectives.
        if (ClientSession.ViewPerspectives.All(viewPerspective => viewPerspective.View.Id != viewId))
            errorText = "That view is no longer available because it either moved or was deleted.";
        else
            await ClientSession.SetSwitchViewAsync(viewId);
        StateHasChanged();
        // Runs after the error or the chosen view has been rendered.
        await ReopenPagerAsync();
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

        // The handler is tied to the session given at the first render, and that session is
        // recorded for Dispose.
        if (firstRender)
        {
            ClientSession.PropertyChanged += ClientSession_PropertyChanged;
            subscribedClientSession = ClientSession;
        }

        // choicesContainer refers to a rendered element only after a render, so the scroll waits
        // until here.
        if (isScrollRequested)
        {
            isScrollRequested = false;
            await JSRuntime.InvokeVoidAsync("window.tachyon.scrollToCaptionInRowGroupContainer", choicesContainer);
        }

        // Set when a delayed release disposed the pager; a fresh pager is opened after that
        // render.
        if (isPagerReopenRequested)
        {
            isPagerReopenRequested = false;
            await OpenPagerAsync();
        }
    }

    async Task ReleasePagerLaterAsync(CancellationToken cancellationToken)
    {
        // This task is not awaited by anyone, so every exception, including cancellation from
        // OpenPagerAsync, Close or Dispose, is swallowed here.
        try
        {
            await Task.Delay(pagerReleaseDelay, cancellationToken);
            if (cancellationToken.IsCancellationRequested)
                return;
            // A picker reopened during the delay, or a pager already dropped, is left as it is.
            if (isOpen || pager is null)
                return;
            pager.Dispose();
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

        // After the first call, an unchanged session reference skips the base call and the render
        // it would cause.
        if (areParametersSet && ReferenceEquals(ClientSession, oldClientSession))
            return Task.CompletedTask;

        areParametersSet = true;

        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// The entity scope a view lists, in which its entities are timed.
    /// </summary>
    static IEntityScope ScopeOf(IView view) => view.Kind.Match(
        user => user.EntityScope,
        selection => selection.EntityScope,
        traitSubject => new BuiltInEntityScope(BuiltInType.WorkItem),
        activeAssignments => new BuiltInEntityScope(BuiltInType.Assignment));

    /// <summary>
    /// Opens the pager (or keeps the one open), stops any pending release of it, and lists its entries as choices.
    /// </summary>
    async Task OpenPagerAsync()
    {
        // Prevents a second open from starting while EnsurePagerAsync awaits.
        if (isOpeningPager)
            return;
        isOpeningPager = true;
        try
        {
            // Opening cancels any release scheduled by Close, so the current pager is reused.
            pagerReleaseCancellationTokenSource?.Cancel();
            pagerReleaseCancellationTokenSource = null;
            await EnsurePagerAsync();
            UpdateChoices();
            // The highlighted choice starts as whatever is timed now, or as null when there is no
            // session.
            selectedEntityId = ClientSession?.TimingWorkItemId;
            isScrollRequested = true;
        }
        finally
        {
            isOpeningPager = false;
        }
        StateHasChanged();
    }

    async Task ReopenPagerAsync()
    {
        pager?.Dispose();
        pager = null;
        // Bumps pagerVersion so each replacement pager gets a new number.
        ++pagerVersion;
        await OpenPagerAsync();
    }

    /// <summary>
    /// The choices are the pager's entries whose first value has the search text, the timed one marked.
    /// </summary>
    void UpdateChoices() =>
        choices = pager is null ? [] : [.. pager.Entries
            .Select(entry => new Choice(entry.EntityId, TimingFormulaValueControl.Format(entry.Values.Values.FirstOrDefault()), entry.EntityId == ClientSession?.TimingWorkItemId))
            .Where(choice => string.IsNullOrWhiteSpace(searchText) || choice.Text.Contains(searchText, StringComparison.CurrentCultureIgnoreCase))
            .OrderBy(choice => choice.Text, StringComparer.CurrentCultureIgnoreCase)];

    Task HandleSearchTextChangedAsync(string text)
    {
        searchText = text;
        errorText = string.Empty;
        // Filtering runs on every change of text. With the search "des", both "Design" and "Codes"
        // stay, sorted case-insensitively.
        UpdateChoices();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The timing, or the switch view, changed: the list shows it while open.
    /// </summary>
    void ClientSession_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The event may be raised outside the renderer, so the work is queued with InvokeAsync and
        // its task is dropped. A new switch view needs a new pager, while a new timed work item
        // only re-marks the choices.
        if (e.PropertyName is nameof(IClientSession.SwitchViewId))
            InvokeAsync(ReopenPagerAsync).Forget();
        else if (e.PropertyName is nameof(IClientSession.TimingWorkItemId))
            InvokeAsync(() =>
            {
                UpdateChoices();
                StateHasChanged();
            }).Forget();
    }

    /// <summary>
    /// Closing the picker releases its pager after a while, unless it is opened again first.
    /// </summary>
    void Close()
    {
        isOpen = false;
        // An earlier pending release is cancelled first, so only the latest close starts the
        // countdown.
        pagerReleaseCancellationTokenSource?.Cancel();
        pagerReleaseCancellationTokenSource = new CancellationTokenSource();
        ReleasePagerLaterAsync(pagerReleaseCancellationTokenSource.Token).Forget();
    }

    public void Dispose()
    {
        if (isDisposed)
            return;
        isDisposed = true;
        // Unsubscribes from the session recorded at the first render, not from the current
        // parameter.
        if (subscribedClientSession is not null)
            subscribedClientSession.PropertyChanged -= ClientSession_PropertyChanged;
        // Stops a pending release before the pager it would touch is disposed.
        pagerReleaseCancellationTokenSource?.Cancel();
        pager?.Dispose();
        pager = null;
    }

    /// <summary>
    /// IsTimed marks the entry whose entity is the session's timed work item.
    /// </summary>
    sealed record Choice(Guid EntityId, string Text, bool IsTimed);
}
