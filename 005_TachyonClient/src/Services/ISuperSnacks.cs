using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tachyon.Client.Services;

public interface ISuperSnacks
{
    event EventHandler<NummyEventArgs>? RefreshmentsOffered;

    /// <summary>
    /// A key lets one snack be identified separately from others.
    /// </summary>
    void OfferRefreshments(MarkupString message, Severity severity = Severity.Normal, Action<SnackbarOptions>? configure = null, string? key = null);

    void StopHoarding();
}
