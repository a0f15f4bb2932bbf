/*
 * Shows a MudBlazor dialog with a Lottie animation while one supplied async delegate runs, then
 * closes itself with the outcome. After the first render it calls the JS function "loadLottie"
 * with the animation path and a per-instance class name, times the work and runs the first
 * non-null of four delegates in a fixed order. Returning delegates close the dialog with
 * Ok(result), void ones with Cancel, and a thrown exception closes it with Ok(exception). For the
 * cancelable delegates a CancellationTokenSource is created, and the Cancel button signals its
 * token. When the work ends, the JS animation reference is destroyed and disposed.
 */
using System.Diagnostics;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Tachyon.Client.Components.Dialogs;

public class BusyDialog<T> : ComponentBase
{
    /// <summary>
    /// The Guid suffix gives each instance its own class, which both the animation div and the
    /// loadLottie call carry, so several open busy dialogs stay apart.
    /// </summary>
    readonly string animationClassName = $"busy-animation-dialog-{Guid.NewGuid()}";
    /// <summary>
    /// Used when AnimationPath is blank or whitespace; the string goes to loadLottie unchanged.
    /// </summary>
    private const string defaultAnimationPath = "_content/Tachyon.Client.UI/json/please-wait-{scheme}.json";
    /// <summary>
    /// Serves as both the width and the height fallback, so a blank AnimationWidth gives "300px".
    /// </summary>
    private const string defaultAnimationSize = "300px";
    /// <summary>
    /// Only assigned for the cancelable delegates; while it is null HandleCancelOnClick does
    /// nothing.
    /// </summary>
    CancellationTokenSource? cancellationTokenSource;
    /// <summary>
    /// The optional <see cref="MudBlazor.Color"/> of the <see cref="BusyDialog{T}" />'s top-left icon, <see cref="MudBlazor.MudText"/>, and outline.
    /// </summary>
    [Parameter] public MudBlazor.Color Color { get; set; }
    /// <summary>
    /// The effective height of the animation.
    /// </summary>
    string EffectiveAnimationHeight => !string.IsNullOrWhiteSpace(AnimationHeight) ? AnimationHeight : defaultAnimationSize;
    /// <summary>
    /// A null, empty or whitespace AnimationPath falls back to the default path.
    /// </summary>
    string EffectiveAnimationPath =>
        !string.IsNullOrWhiteSpace(AnimationPath) ? AnimationPath : defaultAnimationPath;
    /// <summary>
    /// The effective width of the animation.
    /// </summary>
    string EffectiveAnimationWidth => !string.IsNullOrWhiteSpace(AnimationWidth) ? AnimationWidth : defaultAnimationSize;
    /// <summary>
    /// Cascaded by the dialog host; when it is null every Close call below is skipped through the
    /// null-conditional operator.
    /// </summary>
    [CascadingParameter] MudBlazor.IMudDialogInstance? MudDialog { get; set; } = null!;
    [Inject] ILogger<BusyDialog<T>> Logger { get; set; } = null!;
    /// <summary>
    /// The JS handle returned by loadLottie; it is set on first render and cleared by
    /// DestroyRunningAnimationAsync.
    /// </summary>
    IJSObjectReference? runningAnimation;
    [Inject] IJSRuntime JSRuntime { get; set; } = null!;

    /// <summary>
    /// Command to run asynchronously, without a return value, while this dialog is displayed. This dialog will close on completion.
    /// </summary>
    [Parameter] public Func<Task>? AsyncAction { get; set; } = null!;
    /// <summary>
    /// Command to run asynchronously while this dialog is displayed. This dialog will close on completion with the result.
    /// </summary>
    [Parameter] public Func<Task<T>>? AsyncFunc { get; set; } = null!;
    /// <summary>
    /// Cancelable command to run asynchronously, without a return value, while this dialog is displayed. This dialog will close on completion.
    /// </summary>
    [Parameter] public Func<CancellationToken, Task>? CancelableAsyncAction { get; set; } = null!;
    /// <summary>
    /// Cancelable command to run asynchronously while this dialog is displayed. This dialog will close on completion with the result.
    /// </summary>
    [Parameter] public Func<CancellationToken, Task<T>>? CancelableAsyncFunc { get; set; } = null!;
    /// <summary>
    /// The optional path of the Lottie animation shown on this dialog.
    /// </summary>
    [Parameter] public string AnimationPath { get; set; } = string.Empty;
    /// <summary>
    /// The optional CSS width of the animation.
    /// </summary>
    [Parameter] public string AnimationWidth { get; set; } = string.Empty;
    /// <summary>
    /// The optional CSS height of the animation.
    /// </summary>
    [Parameter] public string AnimationHeight { get; set; } = string.Empty;
    /// <summary>
    /// The title of this dialog.
    /// </summary>
    [Parameter] public string Caption { get; set; } = string.Empty;
    /// <summary>
    /// The text under the caption, describing the action.
    /// </summary>
    [Parameter] public string Text { get; set; } = string.Empty;
    [Parameter] public Task<T> ReturningProcessComplete { get; set; } = null!;
    /// <summary>
    /// The CSS class of this dialog.
    /// </summary>
    string Class
        => Color switch
        {
            MudBlazor.Color.Primary => "primary-dialog",
            MudBlazor.Color.Secondary => "secondary-dialog",
            MudBlazor.Color.Tertiary => "tertiary-dialog",
            MudBlazor.Color.Info => "info-dialog",
            MudBlazor.Color.Success => "success-dialog",
            MudBlazor.Color.Warning => "warning-dialog",
            MudBlazor.Color.Error => "error-dialog",
            _ => string.Empty,
        };
    /// <summary>
    /// Destroy the running Lottie animation background element
    /// </summary>
    async Task DestroyRunningAnimationAsync()
    {
        // Returns without action when nothing was loaded or it was already destroyed, so repeated
        // calls are harmless.
        if ((runningAnimation) != null)
        {
            // The field is cleared before any await, so a second call made during the awaits finds
            // null and does not destroy or dispose the same reference again.
            var refCopy = runningAnimation;
            runningAnimation = null;
            // A disconnected circuit is ignored here; any other exception from destroyLottie or
            // DisposeAsync reaches the caller.
            try
            {
                try
                {
                    await JSRuntime.InvokeVoidAsync("destroyLottie", refCopy);
                }
                finally
                {
                    // Runs in finally so the JS reference is released even when destroyLottie
                    // throws.
                    await refCopy.DisposeAsync();
                }
            }
            catch (JSDisconnectedException)
            {
            }
        }
    }
    /// <summary>
    /// Only signals the token; the delegate stops only if it observes it.
    /// </summary>
    void HandleCancelOnClick() => cancellationTokenSource?.Cancel();
    /// <summary>
    /// started is a Stopwatch.GetTimestamp value, and GetElapsedTime turns the difference into a
    /// TimeSpan.
    /// </summary>
    void LogWorkDuration(long started)
    {
        Logger.LogDebug("The {Caption} busy dialog's work took {Milliseconds} ms",
            Caption, Stopwatch.GetElapsedTime(started).TotalMilliseconds);
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The work starts only after the first render, because the animation div must exist in the
        // page before loadLottie runs.
        if (firstRender)
        {
            runningAnimation = await JSRuntime.InvokeAsync<IJSObjectReference>("loadLottie",
                EffectiveAnimationPath, animationClassName);
            // Taken after the animation loads, so the logged time covers only the delegate.
            var processStarted = Stopwatch.GetTimestamp();
            try
            {
                // Only the first non-null delegate runs: with both AsyncAction and AsyncFunc set,
                // AsyncFunc is ignored. With none set, the dialog stays open with its animation.
                if (AsyncAction is not null)
                {
                    await AsyncAction();
                    LogWorkDuration(processStarted);
                    await DestroyRunningAnimationAsync();
                    // A void action closes with a Cancel result, since it has no value to return.
                    MudDialog?.Close(MudBlazor.DialogResult.Cancel());
                }
                else if (AsyncFunc is not null)
                {
                    var result = await AsyncFunc();
                    LogWorkDuration(processStarted);
                    MudDialog?.Close(MudBlazor.DialogResult.Ok(result));
                    await DestroyRunningAnimationAsync();
                }
                else if (CancelableAsyncAction is not null)
                {
                    // Created before the call so the Cancel button has something to signal while
                    // the action runs.
                    cancellationTokenSource = new();
                    await CancelableAsyncAction(cancellationTokenSource.Token);
                    LogWorkDuration(processStarted);
                    MudDialog?.Close(MudBlazor.DialogResult.Cancel());
                    await DestroyRunningAnimationAsync();
                }
                else if (CancelableAsyncFunc is not null)
                {
                    cancellationTokenSource = new();
                    var result = await CancelableAsyncFunc(cancellationTokenSource.Token);
                    LogWorkDuration(processStarted);
                    MudDialog?.Close(MudBlazor.DialogResult.Ok(result));
                    await DestroyRunningAnimationAsync();
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from the delegate, from loadLottie's successors and from a
                // cancellation (OperationCanceledException), and passes the exception as the Ok
                // data, so callers must inspect the data's type to tell failure from success.
                LogWorkDuration(processStarted);
                MudDialog?.Close(MudBlazor.DialogResult.Ok(ex));
                await DestroyRunningAnimationAsync();
            }
            finally
            {
                // Runs on both success and failure; for non-cancelable delegates the field is null
                // and this does nothing.
                cancellationTokenSource?.Dispose();
            }
        }
    }

    /// <summary>
    /// Sequence numbers are literals that Blazor uses to diff renders; each must stay unique and
    /// fixed across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", Class);
        builder.AddComponentParameter(2, "ContentClass", "important-overflow-y-hidden");
        // Nothing in it takes focus: it may close before its focus trap would focus it, which fails in the browser.
        builder.AddComponentParameter(60, "DefaultFocus", MudBlazor.DefaultFocus.None);
        // Each slot is a RenderFragment pointing at a builder method below, so the fragments read
        // current parameter values when rendered.
        builder.AddAttribute(3, "TitleContent", (RenderFragment)BuildTitleContent);
        builder.AddAttribute(18, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(32, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    void BuildTitleContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudStack>(4);
        builder.AddComponentParameter(5, "Row", true);
        builder.AddComponentParameter(6, "AlignItems", MudBlazor.AlignItems.Center);
        builder.AddComponentParameter(7, "Spacing", 2);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildTitleStack);
        builder.CloseComponent();
    }

    void BuildTitleStack(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudIcon>(9);
        // MudIcon takes raw SVG path markup here, tinted with the Color parameter.
        builder.AddComponentParameter(10, "Icon", "<path d=\"M6,2H18V8H18V8L14,12L18,16V16H18V22H6V16H6V16L10,12L6,8V8H6V2M16,16.5L12,12.5L8,16.5V20H16V16.5M12,11.5L16,7.5V4H8V7.5L12,11.5M10,6H14V6.75L12,8.75L10,6.75V6Z\" />");
        builder.AddComponentParameter(11, "Color", Color);
        builder.CloseComponent();
        // Whitespace markup keeps a text gap between the icon and the caption.
        builder.AddMarkupContent(12, "\n            ");
        builder.OpenComponent<MudBlazor.MudText>(13);
        builder.AddComponentParameter(14, "Typo", MudBlazor.Typo.h6);
        builder.AddComponentParameter(15, "Color", Color);
        // Caption is rendered as text content, not markup.
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(captionBuilder => captionBuilder.AddContent(17, Caption)));
        builder.CloseComponent();
    }

    void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudStack>(19);
        builder.AddComponentParameter(20, "AlignItems", MudBlazor.AlignItems.Center);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)BuildContentStack);
        builder.CloseComponent();
    }

    void BuildContentStack(RenderTreeBuilder builder)
    {
        // The pattern only excludes null; Text defaults to empty, so an empty MudMarkdown still
        // renders.
        if (Text is { } text)
        {
            builder.OpenComponent<MudBlazor.MudMarkdown>(22);
            builder.AddComponentParameter(23, "Value", text);
            builder.CloseComponent();
        }
        builder.OpenComponent<MudBlazor.MudGrid>(24);
        builder.AddComponentParameter(25, "Justify", MudBlazor.Justify.Center);
        builder.AddAttribute(26, "ChildContent", (RenderFragment)BuildAnimationGrid);
        builder.CloseComponent();
    }

    void BuildAnimationGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudItem>(27);
        builder.AddAttribute(28, "ChildContent", (RenderFragment)BuildAnimationElement);
        builder.CloseComponent();
    }

    void BuildAnimationElement(RenderTreeBuilder builder)
    {
        builder.OpenElement(29, "div");
        // The shared busy-animation class comes first and the per-instance class second; the
        // latter matches the name passed to loadLottie.
        builder.AddAttribute(30, "class", "busy-animation " + animationClassName);
        // Values are inserted as given, so both defaults yield "width: 300px; height: 300px;".
        builder.AddAttribute(31, "style", "width: " + EffectiveAnimationWidth + "; height: " + EffectiveAnimationHeight + ";");
        builder.CloseElement();
    }

    void BuildDialogActions(RenderTreeBuilder builder)
    {
        // Checks the parameters, not which branch ran, so with AsyncAction also set the button can
        // appear although no token is created.
        if (CancelableAsyncAction is not null || CancelableAsyncFunc is not null)
        {
            builder.OpenComponent<MudBlazor.MudButton>(33);
            builder.AddComponentParameter(34, "StartIcon", "<path d=\"M12 2C17.5 2 22 6.5 22 12S17.5 22 12 22 2 17.5 2 12 6.5 2 12 2M12 4C10.1 4 8.4 4.6 7.1 5.7L18.3 16.9C19.3 15.5 20 13.8 20 12C20 7.6 16.4 4 12 4M16.9 18.3L5.7 7.1C4.6 8.4 4 10.1 4 12C4 16.4 7.6 20 12 20C13.9 20 15.6 19.4 16.9 18.3Z\" />");
            // Creating the callback with this as receiver makes Blazor rerender this component
            // after the click.
            builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelOnClick));
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddMarkupContent(37, "\n                Cancel\n            ")));
            builder.CloseComponent();
        }
    }
}
