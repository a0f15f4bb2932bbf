using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using IAppShell = Tachyon.Client.Services.IAppShell;

namespace Tachyon.Client;

/// <summary>
/// The .NET Multi-platform App UI main page.
/// </summary>
public partial class MainPage : ContentPage
{
    /// <summary>
    /// The page, which starts its web view at once.
    /// </summary>
    public MainPage()
    {
        InitializeComponent();
        _ = ShowWebViewAsync();
    }

    /// <summary>
    /// Shows the web view.
    /// </summary>
    public Task ShowWebViewAsync() =>
        blazorWebView.StartAsync(async blazorWebView =>
        {
            // Both waits must finish before swapping views, or the welcome screen would hide an
            // interface that has not yet rendered.
            await StandardBlazorWebView.WaitUntilBlazorIsStartedAsync();
            await StandardBlazorWebView.WaitForReadinessAsync();

            // Hide native control UI and show web UI

            Tachyon.Client.Services.IAppShell appShell =
                MauiProgram.ServiceProvider!.GetRequiredService<IAppShell>();

            // Read before dispatching so the UI callback does not resolve services.
            bool isPhone = appShell.IsPhone;

            // Layout changes must run on the UI thread; the surrounding callback may not.
            Application.Current!.Dispatcher.Dispatch(() =>
            {
                // The welcome grid is hidden and removed so it can no longer take input or space.
                welcomeGrid.IsVisible = false;
                (Content as Microsoft.Maui.Controls.Layout)!.Children.Remove(welcomeGrid);

                homeContentGrid.IsVisible = true;
                Microsoft.Maui.Controls.Layout parentLayout = (Content as Microsoft.Maui.Controls.Layout)!;
                // The content grid is moved next to the web view so it shares the web view's
                // parent.
                parentLayout.Children.Remove(homeContentGrid);
                Microsoft.Maui.Controls.Grid content = (Microsoft.Maui.Controls.Grid)blazorWebView.Parent!;
                content.Children.Add(homeContentGrid);

                // The side and footer content are hidden on phones to leave room for the web view.
                leadingContent.IsVisible = !isPhone;
                footerContent.IsVisible = !isPhone;
            });
        });
}
