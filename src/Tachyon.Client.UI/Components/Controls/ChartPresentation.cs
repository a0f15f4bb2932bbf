using System.Collections.Generic;
using System.Linq;
using Tachyon.Data;

namespace Tachyon.Client.Components.Controls;

/// <summary>
/// The shared legend model a chart's series are grouped into; a series carries its group's stable key, its measure qualified by the group, so it colors against the same
/// palette the legend draws in, and a hidden series takes no slot.
/// </summary>
public sealed record ChartPayloadGroup {

  /// <summary>The date column this group's X value rolls up to.</summary>
  public required string Date { get; init; }

  /// <summary>The group's stable identity: the dimension measures by their attribute (with a whole plural's head sub-category its chart name), the date and metric ones by their column and corpus.</summary>
  public required string Key { get; init; }

  /// <summary>The group's display name, without its measure: the value itself (or the date column's label), qualified by the parent attribute and by the sub-category name whenever it is more than one level deep.</summary>
  public required string Label { get; init; }

  /// <summary>
  /// The group's name segments, in order; a caller joining them for display would use PartSeparator
  /// between them.
  /// </summary>
  public required IReadOnlyList<string> Parts { get; init; }

  /// <summary>The clamped slot the group draws in, by within-result frequency rank; any overflow collapses into the one slot the legend's catch-all group closes.</summary>
  public required int Slot { get; init; }

  /// <summary>Whether the group is the catch-all bucket a trimmed result folds its overflow groups into.</summary>
  public required bool IsOther { get; init; }
}

/// <summary>
/// Shared option lists and limits for chart presentation; the order of each list is the order
/// callers get the options in.
/// </summary>
internal static class ChartPresentation {
  /// <summary>
  /// Number of palette slots a group can draw in; Slot stays below this, so a result with more
  /// groups shares the last slot.
  /// </summary>
  public const int ColorCount = 8;
  /// <summary>
  /// Deepest sub-category nesting a group label carries, as its parent attribute plus up to two
  /// names.
  /// </summary>
  public const int MaxSubcategoryCount = 2;
  public const string PartSeparator = " › ";

  /// <summary>
  /// ChartDateBucket.None comes first so that not bucketing by date is the first offer.
  /// </summary>
  public static IReadOnlyList<ChartDateBucket> Buckets { get; } = [
    ChartDateBucket.None,
    ChartDateBucket.Day,
    ChartDateBucket.Week,
    ChartDateBucket.Month,
    ChartDateBucket.Quarter,
    ChartDateBucket.Year
  ];

  public static IReadOnlyList<ChartKind> Kinds { get; } = [
    ChartKind.Bar,
    ChartKind.Column,
    ChartKind.Area,
    ChartKind.Line,
    ChartKind.Radar,
    ChartKind.Pie,
    ChartKind.Doughnut,
    ChartKind.Table
  ];

  public static IReadOnlyList<ChartMeasure> Measures { get; } = [
    ChartMeasure.Count,
    ChartMeasure.Sum,
    ChartMeasure.Average,
    ChartMeasure.Median,
    ChartMeasure.Minimum,
    ChartMeasure.Maximum
  ];

  /// <summary>Whether the kind gives each category its own colour (a pie's slices), so a limit keeps the palette bounded.</summary>
  public static bool ColorsCategories(ChartKind kind) => kind is ChartKind.Pie or ChartKind.Doughnut or ChartKind.Sunburst;

  /// <summary>Whether a column of the type can be summed, averaged and compared.</summary>
  public static bool IsMeasurable(DataType? dataType) => dataType is DataType.Integer or DataType.Float or DataType.Decimal or DataType.TimeSpan;
}
