/*
 * Shows each alert as an informational snack with its title in bold; clicking the snack raises
 * Invoked with that alert, and Show returns true.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// Shows an alert as a snack in the tab.
/// </summary>
sealed class BrowserAlertNotifier(ISuperSnacks superSnacks) : IAlertNotifier
{
    public event EventHandler<ClientAlert>? Invoked;

    public bool Show(ClientAlert alert)
    {
        // The title and message are HTML-encoded because the snack renders this text as markup.
        superSnacks.OfferRefreshments(new MarkupString($"<b>{WebUtility.HtmlEncode(alert.Title)}</b> {WebUtility.HtmlEncode(alert.Message)}"), Severity.Info, options => options.OnClick = _ =>
        {
            Invoked?.Invoke(this, alert);
            return Task.CompletedTask;
        });
        return true;
    }
}
