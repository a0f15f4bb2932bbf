// Stands in for Microsoft.AspNetCore.Components.WebView.Maui's RootComponent, which no registry here serves: the
// component type and the host page selector it is rendered at.
namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>A root component of a <see cref="BlazorWebView"/>.</summary>
public class RootComponent
{
    /// <summary>The CSS selector of the host page element the component is rendered into.</summary>
    public string? Selector { get; set; }

    /// <summary>The component's type.</summary>
    public Type? ComponentType { get; set; }
}
