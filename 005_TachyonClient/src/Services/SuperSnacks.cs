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
}
