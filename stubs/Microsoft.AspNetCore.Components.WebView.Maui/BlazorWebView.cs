// Stands in for Microsoft.AspNetCore.Components.WebView.Maui's BlazorWebView, which no registry here serves: a plain
// MAUI view holding the host page and the root components the head's XAML sets. There is no web view behind it; on the
// Mac the real package hosts the UI.
using Microsoft.Maui.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>A view that would host Blazor components in a web view.</summary>
public class BlazorWebView : View
{
    /// <summary>The path of the host page, relative to the app's package.</summary>
    public string? HostPage { get; set; }

    /// <summary>The root components rendered into the host page.</summary>
    public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();
}
