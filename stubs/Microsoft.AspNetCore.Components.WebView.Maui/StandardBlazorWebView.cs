// Stands in for the head's StandardBlazorWebView, a BlazorWebView that the head uses and no package defines: it starts
// the web view and tells when Blazor has started and the UI is ready. With no web view behind it here, starting runs the
// callback at once and both waits complete at once; on the Mac the real web view does this.
namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>The head's Blazor web view.</summary>
public class StandardBlazorWebView : BlazorWebView
{
    /// <summary>Completes once Blazor has started in the web view.</summary>
    public static Task WaitUntilBlazorIsStartedAsync() => Task.CompletedTask;

    /// <summary>Completes once the UI in the web view is ready.</summary>
    public static Task WaitForReadinessAsync() => Task.CompletedTask;

    /// <summary>Starts the web view, then runs <paramref name="started"/> with it.</summary>
    public Task StartAsync(Func<StandardBlazorWebView, Task> started) => started(this);
}
