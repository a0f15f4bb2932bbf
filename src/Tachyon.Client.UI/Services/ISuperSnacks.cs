/*
 * Offers snackbar messages as markup with a severity, optional options and an optional key.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tachyon.Client.Services;

public interface ISuperSnacks
{
    event EventHandler<NummyEventArgs>? RefreshmentsOffered;

    void OfferRefreshments(MarkupString message, Severity severity = Severity.Normal, Action<SnackbarOptions>? configure = null, string? key = null);

    void StopHoarding();
}

/// <summary>
/// Snacks offered as plain text at one severity.
/// </summary>
public static class SuperSnacksExtensions
{
    /// <summary>
    /// These helpers wrap plain text at Info, Error or Success severity, always with default
    /// options and no key.
    /// </summary>
    public static void Info(this ISuperSnacks superSnacks, string message) => superSnacks.OfferRefreshments(Plain(message), Severity.Info);

    public static void Error(this ISuperSnacks superSnacks, string message) => superSnacks.OfferRefreshments(Plain(message), Severity.Error);

    public static void Success(this ISuperSnacks superSnacks, string message) => superSnacks.OfferRefreshments(Plain(message), Severity.Success);

    /// <summary>
    /// HTML-encodes the text before wrapping it as markup, so a message such as "a &lt; b" displays
    /// literally instead of being parsed as a tag.
    /// </summary>
    static MarkupString Plain(string message) => new(System.Net.WebUtility.HtmlEncode(message));
}
