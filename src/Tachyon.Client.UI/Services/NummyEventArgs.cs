/*
 * Immutable snack payload: a key, a markup message, a severity that defaults to Normal, and an
 * optional snackbar configuration callback.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tachyon.Client.Services;

public class NummyEventArgs(string key, MarkupString message, Action<SnackbarOptions>? configure = null, Severity severity = Severity.Normal)
{
    public Action<SnackbarOptions>? Configure { get; } = configure;

    public string Key { get; } = key;

    public MarkupString Message { get; } = message;

    public Severity Severity { get; } = severity;
}
