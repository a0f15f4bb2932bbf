using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Client.Components.Controls;

/// <summary>The chart an agent built, resolved into something a renderer can plot directly.</summary>
/// <remarks>
/// Categories and series are flat lists with positional correspondence to values and texts, which a renderer can index in a single pass.
/// </remarks>
public sealed record ChartPayload
{
    /// <summary>
    /// The kind of chart.
    /// </summary>
    public string? Kind { get; init; }

    /// <summary>
    /// Whether the series add up to a whole.
    /// </summary>
    public bool Additive { get; init; }

    /// <summary>
    /// The category labels, outermost first.
    /// </summary>
    public required IReadOnlyList<ChartPayloadGroup> Categories { get; init; }

    /// <summary>
    /// The categories' own totals, when there are any.
    /// </summary>
    public IReadOnlyList<double?>? CategoryTotals { get; init; }

    /// <summary>
    /// <see cref="CategoryTotals"/> as they were written, for example <c>&lt;fact id="..."&gt;$12,480&lt;/fact&gt;</c>.
    /// </summary>
    public IReadOnlyList<string?>? CategoryTotalTexts { get; init; }

    /// <summary>
    /// The day the week starts on, as a <see cref="System.DayOfWeek"/> value.
    /// </summary>
    public int FirstDayOfWeek { get; init; }

    /// <summary>
    /// Every weekday's name, starting on <see cref="FirstDayOfWeek"/>.
    /// </summary>
    public required IReadOnlyList<string> DayNames { get; init; }

    /// <summary>
    /// Every month's name, starting on January.
    /// </summary>
    public required IReadOnlyList<string> MonthNames { get; init; }

    /// <summary>What the values are about — <c>revenue</c>, <c>users</c>, and the like — when the agent named it.</summary>
    public string? MeasureLabel { get; init; }

    /// <summary>Every value, in the series' order and the categories' order.</summary>
    public required IReadOnlyList<IReadOnlyList<double?>?> Values { get; init; }

    /// <summary>The kind of value plotted, for example an amount of money, a count, or a percent.</summary>
    public string? ValueKind { get; init; }

    /// <summary>
    /// The series, outermost first.
    /// </summary>
    public required IReadOnlyList<ChartPayloadGroup> Series { get; init; }

    /// <summary>How the plotted lines are smoothed, when they are.</summary>
    public string? Smoothing { get; init; }

    /// <summary>
    /// Whether the values stack rather than sit side by side.
    /// </summary>
    public bool Stacked { get; init; }

    /// <summary>
    /// Every value, exactly as the expression wrote it, for example <c>&lt;fact id="..."&gt;$12,480&lt;/fact&gt;</c>.
    /// </summary>
    public required IReadOnlyList<IReadOnlyList<string?>?> Texts { get; init; }
}
