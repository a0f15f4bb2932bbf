/*
 * Shows the session's timing with a script-driven opacity animation aimed at a class name unique
 * to this control. After each render, an animation is started while a time slice is being timed
 * and torn down once none is. Stopping lets the animation finish, destroys it, and only then stops
 * timing in the session. Clicking a formula copies its formatted value to the clipboard and shows
 * a message box if that fails. SetParametersAsync skips parameter processing when the session is
 * unchanged, and OnParametersSet watches the session so timing changes render again.
 */
using System.Globalization;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Client.Components.Controls;

public partial class TimingControl : ReactiveComponentBase
{
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each instance's animation targets
    /// only its own elements.
    /// </summary>
    readonly string animationClassName = $"formula-{Guid.NewGuid():N}";
    IJSObjectReference? animation;
    bool areParametersSet;
    bool isAnimationLoading;
    bool isDisposed;
    bool isStopping;
    TimingSwitchPicker? switchPicker;

    [Parameter]
    public IClientSession? ClientSession { get; set; }

    [Parameter]
    public EventCallback<StopwatchWorkItemCreation> CreateWorkItem { get; set; }

    [Inject]
    IJSRuntime JSRuntime { get; set; } = default!;

    [Inject]
    IDialogService DialogService { get; set; } = default!;

    [Inject]
    IBlazorFramework BlazorFramework { get; set; } = default!;

    /// <summary>
    /// Each step swallows its own exception, so a failed cancel still lets dispose run, and neither
    /// failure reaches the caller.
    /// </summary>
    async Task DestroyAnimationAsync(IJSObjectReference runningAnimation)
    {
        try
        {
            await runningAnimation.InvokeVoidAsync("cancel");
        }
        catch
        {
        }
        try
        {
            await runningAnimation.DisposeAsync();
        }
        catch
        {
        }
    }

    async Task HandleFormulaOnClickAsync(Guid timingFormulaId)
    {
        // Copying happens only while an animation exists, that is, while timing is shown.
        if (animation is not null)
        {
            var formula = ClientSession!.TimingFormulas.FirstOrDefault(candidate => candidate.Id == timingFormulaId);
            // A readout formula copies the session's TimingReadout; any other kind copies
            // TimingLabel.
            if (formula is not null
                && !await TryWriteToClipboardAsync(TimingFormulaValueControl.Format(formula.Kind is TimingFormulaKind.Readout ? ClientSession.TimingReadout : ClientSession.TimingLabel)))
                await DialogService.ShowMessageBox("Timing Service", markupMessage: new($"<p>Couldn’t copy <code>{formula}</code> to the clipboard.</p>"), yesText: "OK");
        }
        StateHasChanged();
    }

    async Task HandleManageOnClickAsync()
    {
        await DialogService.ShowTimingFormulasDialogAsync(BlazorFramework, ClientSession!);
    }

    async Task HandleStopOnClickAsync()
    {
        // Without an animation there is nothing to finish, so only the flag is reset.
        if (animation is null)
        {
            isStopping = false;
            return;
        }
        isStopping = true;
        StateHasChanged();
        var runningAnimation = animation;
        // The animation is finished and destroyed before StopTimingAsync is called, and isStopping
        // stays set throughout.
        await runningAnimation.InvokeVoidAsync("finish");
        await DestroyAnimationAsync(runningAnimation);
        await ClientSession!.StopTimingAsync();
        isStopping = false;
        StateHasChanged();
    }

    public Task OpenSwitchAsync() =>
        switchPicker?.OpenAsync() ?? Task.CompletedTask;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // isAnimationLoading keeps a render that arrives during the script call from starting a
        // second animation.
        if (ClientSession is null || isAnimationLoading)
            return;
        if (ClientSession.TimingTimeSliceId is not null && animation is null)
        {
            // The condition is checked again after each await because the session may have stopped
            // meanwhile. A JSDisconnectedException ends the attempts.
            while (ClientSession.TimingTimeSliceId is not null && animation is null)
            {
                isAnimationLoading = true;
                try
                {
                    animation = await JSRuntime.InvokeAsync<IJSObjectReference>("meerkat.animateOpacity", animationClassName, ClientSession.TimingResumedFrom, null);
                }
                catch (JSDisconnectedException)
                {
                    break;
                }
                finally
                {
                    isAnimationLoading = false;
                }
            }
        }
        else if (ClientSession.TimingTimeSliceId is null && animation is not null)
        {
            var runningAnimation = animation;
            // The field is cleared before the await, so a render arriving meanwhile does not
            // destroy the same animation again.
            animation = null;
            await DestroyAnimationAsync(runningAnimation);
        }
    }

    IClientSession? watchedClientSession;

    [Inject]
    IAppClipboard Clipboard { get; set; } = default!;

    /// <summary>
    /// The control renders again whenever the session's timing changes.
    /// </summary>
    protected override void OnParametersSet() =>
        Watch(ClientSession, out watchedClientSession);

    /// <summary>
    /// Only a JSException counts as a failed copy; other exceptions propagate.
    /// </summary>
    async Task<bool> TryWriteToClipboardAsync(string text)
    {
        try
        {
            await Clipboard.SetTextAsync(text);
            return true;
        }
        catch (JSException)
        {
            return false;
        }
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        var previousClientSession = ClientSession;
        parameters.SetParameterProperties(this);
        // After the first call, an unchanged session skips base.SetParametersAsync, and with it
        // OnParametersSet and the render that follows.
        if (areParametersSet && ClientSession == previousClientSession)
            return Task.CompletedTask;
        areParametersSet = true;
        return base.SetParametersAsync(parameters);
    }
}
