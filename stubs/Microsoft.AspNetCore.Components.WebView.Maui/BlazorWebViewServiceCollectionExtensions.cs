// Stands in for Microsoft.AspNetCore.Components.WebView.Maui's AddMauiBlazorWebView, which no registry here serves: it
// adds the component web view services of the served Microsoft.AspNetCore.Components.WebView package, as the real one
// does before its MAUI parts.
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>Registers the services a <see cref="Microsoft.AspNetCore.Components.WebView.Maui.BlazorWebView"/> needs.</summary>
public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>Adds the Blazor web view services.</summary>
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) =>
        services.AddBlazorWebView();
}
