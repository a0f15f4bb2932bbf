using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tachyon.Client.Services;

public class SuperSnacks : ISuperSnacks
{
    /// <summary>
    /// Touch only while holding pendingSnacksLock; the list may be null.
    /// </summary>
    List<NummyEventArgs>? pendingSnacks;
    readonly object pendingSnacksLock = new();

    public event EventHandler<NummyEventArgs>? RefreshmentsOffered;

    /// <summary>
    /// Until <see cref="StopHoarding"/> is called (once something shows the snacks), offered snacks are kept and
    /// raised then; after that each is raised at once. A snack offered without a key gets one of its own.
    /// </summary>
    public void OfferRefreshments(MarkupString message, Severity severity = Severity.Normal, Action<SnackbarOptions>? configure = null, string? key = null)
    {
        var snack = new NummyEventArgs(key ?? Guid.NewGuid().ToString(), message, configure, severity);
        lock (pendingSnacksLock)
        {
            if (pendingSnacks is not null || RefreshmentsOffered is null)
            {
                (pendingSnacks ??= []).Add(snack);
                return;
            }
        }
        RefreshmentsOffered?.Invoke(this, snack);
    }

    /// <summary>
    /// Raises the snacks kept so far, in the order offered, and raises later ones as they come.
    /// </summary>
    public void StopHoarding()
    {
        List<NummyEventArgs>? snacks;
        lock (pendingSnacksLock)
        {
            snacks = pendingSnacks;
            pendingSnacks = null;
        }
        foreach (var snack in snacks ?? [])
            RefreshmentsOffered?.Invoke(this, snack);
    }
}
