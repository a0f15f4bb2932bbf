/*
 * Edits a time of day as text. A Value set from outside is formatted into the text. Typed text is
 * parsed, clamped to the day, and reported through ValueChanged only when it differs from Value.
 * Text that doesn't parse, or that parses to the current Value, is reset to Value's formatting.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Tachyon.Client.Components.Controls;

public partial class TimeOfDayTextField : ComponentBase
{
    /// <summary>
    /// This is one millisecond before midnight, 23:59:59.999, the largest value the field reports.
    /// </summary>
    static readonly TimeSpan endOfDay = TimeSpan.FromTicks(TimeSpan.TicksPerDay - TimeSpan.TicksPerMillisecond);
    TimeSpan? knownValue;
    string text = string.Empty;

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Label { get; set; }

    [Parameter]
    public Margin Margin { get; set; }

    [Parameter]
    public Func<TimeSpan, string?>? Validation { get; set; }

    [Parameter]
    public TimeSpan Value { get; set; }

    [Parameter]
    public EventCallback<TimeSpan> ValueChanged { get; set; }

    /// <summary>
    /// A value set from outside shows as its text.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Only a new Value replaces the text, so a render that passes the same Value leaves the
        // shown text alone.
        if (knownValue != Value)
        {
            knownValue = Value;
            text = Value.ToString(@"hh\:mm\:ss\.FFFFFFF");
        }
    }

    async Task HandleTextChangedAsync(string? newText)
    {
        if (TimeSpan.TryParse(newText, out var parsed))
        {
            // For example, "-00:05" becomes zero, and "1.02:00:00" (one day, two hours) becomes
            // 23:59:59.999.
            var value = parsed.Ticks < 0 ? TimeSpan.Zero : parsed > endOfDay ? endOfDay : parsed;
            if (!Value.Equals(value))
            {
                text = value.ToString(@"hh\:mm\:ss\.FFFFFFF");
                await ValueChanged.InvokeAsync(value);
            }
            else
            {
                text = Value.ToString(@"hh\:mm\:ss\.FFFFFFF");
            }
        }
        else
        {
            text = Value.ToString(@"hh\:mm\:ss\.FFFFFFF");
        }
    }
}
