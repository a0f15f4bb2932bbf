/*
 * Drives a JavaScript backdrop animation tied to a class name unique to each instance. The first
 * render creates and starts one animation and stores its reference in runningAnimation.
 * DestroyAnimationAsync ends and destroys a given animation. Unless the component has been
 * disposed, it then creates, records and starts a replacement, so the animation repeats. Disposal
 * sets isDisposed to halt that cycle, then destroys and releases the current reference without
 * awaiting either step.
 */
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Tachyon.Client.Components.Backdrops;

public partial class GrindstoneSparking : ReactiveComponentBase
{
    readonly string animationClassName = $"grindstone-sparking-{Guid.NewGuid():N}";

    bool isDisposed = false;
    IJSObjectReference? runningAnimation;

    [Inject] IJSRuntime JSRuntime { get; set; } = default!;

    async Task DestroyAnimationAsync(IJSObjectReference animation)
    {
        await JSRuntime.InvokeVoidAsync("animationJSFuncs.endAnimation", animation);
        await JSRuntime.InvokeVoidAsync("animationJSFuncs.destroyAnimation", animation);
        if (!isDisposed)
        {
            animation = runningAnimation = await JSRuntime.InvokeAsync<IJSObjectReference>("animationJSFuncs.makeAnimation", animationClassName);
            await JSRuntime.InvokeVoidAsync("animationJSFuncs.startAnimation", animation);
        }
    }

    /// <summary>
    /// Stops the loop: the running animation is ended and destroyed and no replacement starts.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Set first, so a DestroyAnimationAsync still awaiting its JavaScript calls sees the flag
        // and starts no replacement.
        isDisposed = true;
        if (disposing && runningAnimation is { } animation)
        {
            runningAnimation = null;
            JSRuntime.InvokeVoidAsync("animationJSFuncs.destroyAnimation", animation).AsTask().ContinueWith(_ => animation.DisposeAsync().AsTask(), TaskScheduler.Default).Forget();
        }
        base.Dispose(disposing);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            var animation = runningAnimation = await JSRuntime.InvokeAsync<IJSObjectReference>("animationJSFuncs.makeAnimation", animationClassName);
            await JSRuntime.InvokeVoidAsync("animationJSFuncs.startAnimation", animation);
        }
    }
}
