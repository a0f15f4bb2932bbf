/*
 * Hosts a chart of a view perspective and lets the user vary its definition locally, export its
 * data as CSV, or pin it to the dashboard. The definition shown comes from a local request if
 * there is one, else from the perspective's saved chart, else from a fallback. Each settings
 * handler copies that definition with one change and passes it to ShowAsync, which records it and
 * marks it unsaved without persisting anything. Pinning writes the shown definition into the
 * session's dashboard tiles and clears the unsaved mark only on success.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public partial class ViewPerspectiveChartControl : ReactiveComponentBase
{
    /// <summary>
    /// Becomes true after the first parameter pass, so later passes whose values did not change can
    /// be skipped.
    /// </summary>
    bool areParametersSet;

    int excludedCount;

    /// <summary>
    /// Guards the CSV export against a second run while one is still in flight.
    /// </summary>
    bool isExportingCsv;

    /// <summary>
    /// Set for the duration of a pin so a repeated click returns early.
    /// </summary>
    bool isPinning;

    /// <summary>
    /// Marks the shown definition as differing from what was saved; ShowAsync and
    /// HandleDefinitionShownAsync set it, and a successful pin clears it.
    /// </summary>
    bool isRememberPending;

    bool isSettingsOpen;

    ChartDefinition? lastShownDefinition;

    IClientSession? openedClientSession;

    IViewPerspective? openedPerspective;

    /// <summary>The definition the chart should be showing — the adopted one while settled, or a local variation while one is in flight.</summary>
    ChartDefinition? requestedDefinition;

    /// <summary>
    /// The rendered chart surface; the CSV export reads its Chart and assumes it has been created.
    /// </summary>
    ChartSurface surface = default!;

    [Parameter]
    public IClientSession? ClientSession { get; set; }

    [Parameter]
    public bool IsExpanded { get; set; }

    [Parameter]
    public EventCallback<bool> IsExpandedChanged { get; set; }

    [Parameter]
    public IViewPerspective? Perspective { get; set; }

    /// <summary>
    /// A local request wins over the perspective's saved chart, which wins over the fallback; it is
    /// null only when all three are null.
    /// </summary>
    ChartDefinition? ShownDefinition => requestedDefinition ?? Perspective?.Chart ?? defaultDefinition;

    Task HandleCategoryBucketChangedAsync(ChartDateBucket bucket)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;
        // The record copy keeps every other setting and changes only the bucket.
        return ShowAsync(current with { CategoryBucket = bucket });
    }

    /// <summary>Picking what the chart reads — a bucket while dated, the column itself when not.</summary>
    Task HandleCategoryColumnChangedAsync(Guid columnId)
    {
        var current = ShownDefinition;
        if (current is null || Perspective is not { } perspective)
            return Task.CompletedTask;

        // A dated column starts at the Year bucket and any other column gets None, so a bucket
        // never applies to a column without dates.
        return ShowAsync(current with
        {
            CategoryBucket = IsColumnDated(perspective, columnId) ? ChartDateBucket.Year : ChartDateBucket.None,
            CategoryColumnId = columnId
        });
    }

    Task HandleCategoryLimitChangedAsync(int? limit)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;

        // Only a positive limit is kept; for example 5 stays 5, while 0, a negative number or null
        // all become null.
        return ShowAsync(current with { CategoryLimit = limit is > 0 ? limit : null });
    }

    /// <summary>
    /// Adopts a definition reported by the chart itself, treating it the same way as a local
    /// variation.
    /// </summary>
    Task HandleDefinitionShownAsync(ChartDefinition shownDefinition)
    {
        requestedDefinition = shownDefinition;
        isRememberPending = true;
        return Task.CompletedTask;
    }

    async Task HandleExportCsvOnClickAsync()
    {
        // The perspective is captured once so the file name stays fixed even if the parameter
        // changes during the awaits.
        if (isExportingCsv || Perspective is not { } perspectiveSnapshot)
            return;

        isExportingCsv = true;
        try
        {
            // Splits the view name on characters not allowed in file names and joins the pieces
            // with underscores, so "Q1/Q2" becomes "Q1_Q2".
            var fileNameBase = string.Join("_", perspectiveSnapshot.View.Name.Split(Path.GetInvalidFileNameChars()));
            using var bytesStream = new MemoryStream();
            // AutoFlush pushes each write into the memory stream, because ToArray is read before
            // the writer is disposed and buffered text would otherwise be missing.
            await using var writer = new StreamWriter(bytesStream, Encoding.UTF8) { AutoFlush = true };
            await surface.Chart!.WriteCsvAsync(writer);
            // The saver gets a new stream over a copy of the bytes, starting at position 0 and
            // independent of the writer's stream.
            await FileSaver.SaveAsync($"{fileNameBase}.csv", new MemoryStream(bytesStream.ToArray()));
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // The inner exception's message is preferred when there is one; cancellation is not
            // caught here and propagates.
            SuperSnacks.Error($"Error exporting data (CSV): {(ex.InnerException ?? ex).Message}");
        }
        finally
        {
            // Cleared in finally so a failed export does not block later exports.
            isExportingCsv = false;
        }
    }

    /// <summary>
    /// The parent owns the expanded state; this only asks it to flip the value.
    /// </summary>
    Task HandleExpandOnClickAsync()
        => IsExpandedChanged.InvokeAsync(!IsExpanded);

    async Task HandleKindOnClickAsync(ChartKind kind)
    {
        var current = ShownDefinition;
        if (current is null || Perspective is not { } perspective)
            return;

        var changed = current with { Kind = kind };
        // Switching to a table resets a dated category to the Year bucket and drops the category
        // limit and all subcategory levels.
        if (kind == ChartKind.Table)
        {
            changed = changed with
            {
                CategoryBucket = IsColumnDated(perspective, current.CategoryColumnId) ? ChartDateBucket.Year : current.CategoryBucket,
                CategoryLimit = null,
                SubcategoryColumns = ImmutableArray<ChartColumn>.Empty
            };
        }
        // Kinds that color their categories get a limit of ColorCount when none is set, and this
        // runs after the table reset above.
        if (ChartPresentation.ColorsCategories(kind) && changed.CategoryLimit is null)
            changed = changed with { CategoryLimit = ChartPresentation.ColorCount };

        await ShowAsync(changed);
    }

    Task HandleMeasureChangedAsync(ChartMeasure measure)
    {
        var current = ShownDefinition;
        if (current is null || Perspective is not { } perspective)
            return Task.CompletedTask;

        var measureColumnId = current.MeasureColumnId;
        // A Count measure keeps whatever column is set, while any other measure needs a measurable
        // column.
        if (measure is not ChartMeasure.Count)
        {
            if (measureColumnId is not { } column
                || !perspective.View.Columns.TryGetValue(column, out var currentColumn)
                || !ChartPresentation.IsMeasurable(currentColumn.DisplayDataType))
            {
                // The current column is kept if it is measurable; otherwise the first measurable
                // column in perspective order is chosen, or null if there is none.
                measureColumnId = perspective.OrderedColumns.FirstOrDefault(column => ChartPresentation.IsMeasurable(column.DisplayDataType))?.Id;
            }
        }

        return ShowAsync(current with { Measure = measure, MeasureColumnId = measureColumnId });
    }

    Task HandleMeasureColumnChangedAsync(Guid columnId)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;

        // Guid.Empty is the picker's "none" entry and is stored as null.
        return ShowAsync(current with { MeasureColumnId = columnId == Guid.Empty ? null : columnId });
    }

    Task HandleOrderChangedAsync(ChartOrder order)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;
        return ShowAsync(current with { Order = order });
    }

    async Task HandlePinOnClickAsync()
    {
        // This guards against a second pin starting while SetDashboardTilesAsync is still running.
        if (isPinning || ClientSession is null || Perspective is null)
            return;

        isPinning = true;
        try
        {
            // The pending flag is cleared only after SetDashboardTilesAsync succeeds. A failure leaves the
            // chart still marked unsaved.
            await ClientSession.SetDashboardTilesAsync([.. ClientSession.DashboardTiles, new DashboardChartTile(Guid.NewGuid(), Perspective.View.Id, ShownDefinition)]);
            isRememberPending = false;
            SuperSnacks.Success("Chart added to the dashboard.");
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            SuperSnacks.Error($"Error adding the chart to the dashboard: {(ex.InnerException ?? ex).Message}");
        }
        finally
        {
            // Reset in finally so a failed pin does not lock the button.
            isPinning = false;
        }
    }

    Task HandleSeriesBucketChangedAsync(ChartDateBucket bucket)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;
        return ShowAsync(current with { SeriesBucket = bucket });
    }

    Task HandleSeriesColumnChangedAsync(Guid columnId)
    {
        var current = ShownDefinition;
        if (current is null || Perspective is not { } perspective)
            return Task.CompletedTask;

        // Guid.Empty clears the series and sets its bucket to None; a dated series column starts
        // at the Year bucket.
        return ShowAsync(current with
        {
            SeriesBucket = columnId != Guid.Empty && IsColumnDated(perspective, columnId) ? ChartDateBucket.Year : ChartDateBucket.None,
            SeriesColumnId = columnId == Guid.Empty ? null : columnId,
            SeriesLimit = columnId == Guid.Empty || current.SeriesLimit is not null ? current.SeriesLimit : 8
        });
    }

    Task HandleSeriesLimitChangedAsync(int? limit)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;

        return ShowAsync(current with { SeriesLimit = limit is > 0 ? limit : null });
    }

    Task HandleSmoothingChangedAsync(ChartSmoothing smoothing)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;
        return ShowAsync(current with { Smoothing = smoothing });
    }

    /// <summary>Piling rather than spreading.</summary>
    Task HandleStackedChangedAsync(bool isStacked)
    {
        var current = ShownDefinition;
        if (current is null)
            return Task.CompletedTask;
        return ShowAsync(current with { IsStacked = isStacked });
    }

    Task HandleSubcategoryBucketChangedAsync(int index, ChartDateBucket bucket)
    {
        var current = ShownDefinition;
        // An index past the last level is ignored.
        if (current is null || index >= current.SubcategoryColumns.Count)
            return Task.CompletedTask;

        var subcategoryColumns = new List<ChartColumn>();
        // Rebuilds the levels in order and replaces only the one at index with a copy carrying the
        // new bucket.
        subcategoryColumns.AddRange(current.SubcategoryColumns.Select((column, i) =>
            i == index ? column with { Bucket = bucket } : column));
        return ShowAsync(current with { SubcategoryColumns = subcategoryColumns.ToImmutableArray<ChartColumn>() });
    }

    /// <summary>Writes a subcategory slot; naming the nothing-yet entry removes the level.</summary>
    Task HandleSubcategoryColumnChangedAsync(int index, Guid columnId)
    {
        var current = ShownDefinition;
        if (current is null || Perspective is not { } perspective)
            return Task.CompletedTask;

        // Works on a mutable copy so the shown definition is not changed in place.
        var subcategoryColumns = current.SubcategoryColumns.ToList();
        if (columnId == Guid.Empty)
        {
            // Removing a level at an index past the end does nothing, yet the unchanged definition
            // is still passed to ShowAsync.
            if (index < subcategoryColumns.Count)
                subcategoryColumns.RemoveAt(index);
        }
        else
        {
            var addedColumn = new ChartColumn
            {
                Bucket = IsColumnDated(perspective, columnId) ? ChartDateBucket.Year : ChartDateBucket.None,
                ColumnId = columnId
            };
            // An index inside the list replaces that level, and any other index appends one; with
            // two levels, index 2 adds a third.
            if (index < subcategoryColumns.Count)
                subcategoryColumns[index] = addedColumn;
            else
                subcategoryColumns.Add(addedColumn);
        }

        return ShowAsync(current with { SubcategoryColumns = subcategoryColumns });
    }

    /// <inheritdoc/>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        // The old values are captured before SetParameterProperties overwrites them, so they can
        // be compared afterwards.
        var initialClientSession = ClientSession;
        var initialIsExpanded = IsExpanded;
        var initialPerspective = Perspective;
        parameters.SetParameterProperties(this);
        // After the first pass, if the session, expanded flag and perspective are all unchanged,
        // the base pass is skipped; the session and perspective are compared by reference.
        if (areParametersSet && ClientSession == initialClientSession && IsExpanded == initialIsExpanded && Perspective == initialPerspective)
            return Task.CompletedTask;
        areParametersSet = true;
        return base.SetParametersAsync(parameters);
    }

    /// <summary>Shows a variation of the shown chart without persisting it; pin preserves the shown chart as is.</summary>
    Task ShowAsync(ChartDefinition nextDefinition)
    {
        // Only local state changes here; nothing is saved, and a later pin stores whatever
        // ShownDefinition holds at that moment.
        requestedDefinition = nextDefinition;
        isRememberPending = true;
        return Task.CompletedTask;
    }

    [Inject]
    ISuperSnacks SuperSnacks { get; set; } = default!;

    [Inject]
    IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// Receives the CSV bytes and a file name built from the view name.
    /// </summary>
    [Inject]
    IAppFileSaver FileSaver { get; set; } = default!;

    /// <summary>Whether the column shows dates, which a chart groups into buckets.</summary>
    static bool IsColumnDated(IViewPerspective perspective, Guid? columnId)
        => columnId is { } id && perspective.View.Columns.TryGetValue(id, out var column) && column.DisplayDataType is DataType.DateTime or DataType.DateTimeRange;
}
