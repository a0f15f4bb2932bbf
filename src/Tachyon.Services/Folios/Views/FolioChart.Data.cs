/*
 * Turns the entities of one perspective into grouped chart data and keeps that data current. The
 * constructor checks the definition against the perspective's ordered columns and fixes the
 * columns in role order. It then subscribes to the entity collection and starts DrainAsync, which
 * waits on the changes channel. Each signal comes either from the entity collection or from one
 * member's observed value. A signal leads to Observe, which creates or releases Members, and then
 * to Compute, which rebuilds every group from scratch and hands the result to Publish. The
 * members, the groups and the released flag are shared by the drain loop and Dispose, and both
 * touch them only under gate.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Autofac;
using Epiforge.Extensions.Expressions.Observable;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public sealed partial class FolioChart
{
    /// <summary>
    /// Made by <see cref="FolioViewPerspective.OpenChartAsync(ChartDefinition, IReadOnlyDictionary{IEntityScope, IFolioViewPerspective})"/>
    /// through Autofac, which matches these arguments to the constructor's by name.
    /// </summary>
    public delegate FolioChart Factory(IFolioViewPerspective perspective, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives, ChartDefinition definition);

    /// <summary>
    /// Charts the entities of <paramref name="perspective"/> by the columns <paramref name="definition"/> names, in the
    /// time zone of the workspace's clock.
    /// </summary>
    public FolioChart(IFolioViewPerspective perspective, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives, ChartDefinition definition, IDynamoCore dynamoCore, IExpressionObserver expressionObserver, IClock clock, ILogger<FolioChart> logger, ILifetimeScope lifetimeScope)
    {
        this.perspective = perspective;
        this.selectionPerspectives = selectionPerspectives;
        this.dynamoCore = dynamoCore;
        this.expressionObserver = expressionObserver;
        this.logger = logger;
        Definition = definition;
        Perspective = perspective;
        // Dates are bucketed in this zone. The first day of the week comes from the culture
        // current at construction, so neither follows later changes.
        timeZone = clock.TimeZone;
        culture = CultureInfo.CurrentCulture;
        firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;
        synchronizationContext = lifetimeScope.ResolveOptional<SynchronizationContext>() ?? new SynchronizationContext();
        all = new(string.Empty);
        // Groups are ordered by the ordinal order of their keys, and ties under largest-first
        // ordering fall back to it too. KeyOf builds those keys so that dates and non-negative
        // whole numbers sort as their values.
        naturalComparer = Comparer<Group>.Create((x, y) => string.CompareOrdinal(x.Key, y.Key));
        // Only columns in the perspective's own ordering can be charted; an id the perspective
        // doesn't order counts as missing. ToDictionary throws if two ordered columns share an Id.
        var orderedColumns = perspective.OrderedColumns.OfType<IFolioViewColumn>().ToDictionary(column => column.Id);
        IFolioViewColumn? Column(Guid? id) => id is Guid columnId && orderedColumns.TryGetValue(columnId, out var column) ? column : null;
        // Rules are checked in order and the first failure wins: the category column (not needed
        // by tables), the series column (only when one is set), a measure column id when the
        // measure isn't Count, that column's presence, then every subcategory column. Example: a
        // Sum chart with no measure column id and a missing category column reports
        // CategoryColumnMissing.
        invalidity = definition switch
        {
            { Kind: not ChartKind.Table } when Column(definition.CategoryColumnId) is null => ChartInvalidity.CategoryColumnMissing,
            { SeriesColumnId: Guid } when Column(definition.SeriesColumnId) is null => ChartInvalidity.SeriesColumnMissing,
            { Measure: not ChartMeasure.Count, MeasureColumnId: null } => ChartInvalidity.MeasureColumnRequired,
            { Measure: not ChartMeasure.Count } when Column(definition.MeasureColumnId) is null => ChartInvalidity.MeasureColumnMissing,
            _ when definition.SubcategoryColumns.Any(subcategory => Column(subcategory.ColumnId) is null) => ChartInvalidity.SubcategoryColumnMissing,
            _ => ChartInvalidity.None
        };
        // Counting charts read no measure column; each included member counts as 1.
        IsCountingValues = definition.Measure is ChartMeasure.Count;
        // The columns in role order: category, series, measure, then the subcategories.
        columns = invalidity is ChartInvalidity.None
            ? [.. new[] { Column(definition.CategoryColumnId), Column(definition.SeriesColumnId), IsCountingValues ? null : Column(definition.MeasureColumnId) }.Concat(definition.SubcategoryColumns.Select(subcategory => Column(subcategory.ColumnId))).Select(column => column!)]
            : [];
        // roles is zero for an invalid definition, because columns is then empty. Entries can be
        // null: a table's absent category, an absent series, and the measure slot of a counting
        // chart.
        roles = columns.Length;
        // A null column gives a null display, and Observe leaves a null observation in that role.
        // Compute reads those roles with ?. so they become the null value.
        observedDisplays = [.. columns.Select(column => column?.RuntimeDisplay!)];
        // A change to the entity collection only writes a signal, and the work happens in
        // DrainAsync. The handler is kept in a field so Dispose can unsubscribe the same delegate.
        entitiesCollectionChangedHandler = (_, _) => changes.Writer.TryWrite(columnsChanged);
        ((INotifyCollectionChanged)perspective.Entities).CollectionChanged += entitiesCollectionChangedHandler;
        // The task is not awaited. The signal written next makes the loop compute and publish the
        // first data and complete Opened; a failure is logged and surfaces through Opened.
        _ = DrainAsync();
        changes.Writer.TryWrite(columnsChanged);
    }

    /// <summary>
    /// Completes once the first data is published.
    /// </summary>
    public Task Opened => opened.Task;

    /// <summary>
    /// Publishes new data each time the perspective's entities or the values the chart reads of them change.
    /// </summary>
    private async Task DrainAsync()
    {
        try
        {
            // WaitToReadAsync returns false once Dispose has completed the writer and the channel
            // is empty, which ends the loop.
            while (await changes.Reader.WaitToReadAsync().ConfigureAwait(false))
            {
                // Every pending signal is discarded, so a burst of changes costs one
                // recomputation. Which entity or member signalled doesn't matter, because Compute
                // rebuilds everything.
                while (changes.Reader.TryRead(out _))
                {
                }
                using (gate.EnterScope())
                {
                    // A pass still queued after Dispose released the members stops here instead of
                    // observing again.
                    if (isReleased)
                        return;
                    Observe();
                    Publish(Compute());
                }
                // Only the first TrySetResult has effect; later passes leave Opened as it is.
                opened.TrySetResult();
            }
        }
        catch (Exception ex)
        {
            // Any exception ends the loop for good and the chart stops updating. If the first data
            // was never published, Opened fails with the exception; otherwise TrySetException does
            // nothing.
            logger.LogError(ex, "Charting {Perspective} failed", perspective.Id);
            opened.TrySetException(ex);
        }
    }

    /// <summary>
    /// Observes the columns of each entity of the perspective, letting go of those that left it.
    /// </summary>
    private void Observe()
    {
        // Entities are matched by their own equality. An entity that left the perspective has its
        // observations unsubscribed and disposed before its member is dropped.
        var entities = perspective.Entities.ToList();
        foreach (var gone in members.Keys.Except(entities).ToList())
        {
            Release(members[gone]);
            members.Remove(gone);
        }
        // An invalid definition creates no members, but the release above still runs.
        if (invalidity is not ChartInvalidity.None)
            return;
        foreach (var entity in entities.Where(entity => !members.ContainsKey(entity)))
        {
            // Each member holds one FolioViewEntryValue per role, in the order of
            // observedDisplays, with null for roles that have no column.
            var member = new Member(entity, [.. observedDisplays.Select(display => display is null ? null! : new FolioViewEntryValue(dynamoCore, expressionObserver, entity, display, perspective.FormulaExpressionBuildingOptions, selectionPerspectives))]);
            // A change in any of a member's values writes the member itself to the channel; the
            // drain loop treats it like any other signal.
            member.Handler = (_, _) => changes.Writer.TryWrite(member);
            foreach (var observation in member.Observations.Where(observation => observation is not null))
                observation.PropertyChanged += member.Handler;
            members[entity] = member;
        }
    }

    /// <summary>
    /// Undoes Observe's subscriptions and disposes each observation. Observe calls it for each
    /// departed entity, and Dispose for every member.
    /// </summary>
    private static void Release(Member member)
    {
        foreach (var observation in member.Observations.Where(observation => observation is not null))
        {
            observation.PropertyChanged -= member.Handler;
            observation.Dispose();
        }
    }

    /// <summary>
    /// Groups the members by category and series and measures each group.
    /// </summary>
    private ChartData Compute()
    {
        // An invalid chart publishes empty lists with the invalidity and zero exclusions.
        if (invalidity is not ChartInvalidity.None)
            return new([], [], [], [], [], ViewEntryNullValue.Instance, invalidity, 0);
        // The groups are rebuilt from every member on each pass rather than updated one change at
        // a time.
        categoryGroups.Clear();
        seriesGroups.Clear();
        cellGroups.Clear();
        all.Members.Clear();
        var excluded = 0;
        foreach (var member in members.Values)
        {
            // A missing category observation, as for a table without a category, buckets to the
            // null value and gets an empty key.
            member.CategoryValue = Bucket(member.Observations[categoryRole]?.Value, Definition.CategoryBucket);
            member.CategoryKey = KeyOf(member.CategoryValue);
            // The index pairs each subcategory observation with the bucket setting of its own
            // entry in Definition.SubcategoryColumns.
            member.CategorySubvalues = [.. member.Observations.Skip(subcategoryRole).Select((observation, index) => Bucket(observation.Value, Definition.SubcategoryColumns[index].Bucket))];
            // Example: a category key K with subcategory keys A and B becomes K, A and B joined by
            // ChartGroup.KeySeparator, so members split into one category per combination.
            if (member.CategorySubvalues.Count > 0)
                member.CategoryKey = string.Join(ChartGroup.KeySeparator, [member.CategoryKey, .. member.CategorySubvalues.Select(KeyOf)]);
            // Without a series column SeriesValue stays null. With one it is never null, since
            // Bucket turns a missing value into the null value, so those members form a series
            // with an empty key.
            member.SeriesValue = Definition.SeriesColumnId is null ? null : Bucket(member.Observations[seriesRole]?.Value, Definition.SeriesBucket);
            member.SeriesKey = member.SeriesValue is null ? string.Empty : KeyOf(member.SeriesValue);
            // When counting, every member measures 1 and none is excluded. Otherwise a member
            // whose value Measure can't read (not a number or duration, or a non-finite double)
            // joins no group and is only counted in excluded.
            member.Measurement = IsCountingValues ? new() { HasValue = true, Exact = 1, Approximate = 1, Type = ViewEntryValueType.Long } : Measure(member.Observations[measureRole]?.Value);
            member.IsExcluded = !member.Measurement.HasValue;
            if (member.IsExcluded)
            {
                ++excluded;
                continue;
            }
            // The first member to join a group fixes the group's displayed value and subvalues.
            Join(categoryGroups, member.CategoryKey, member, member.CategoryValue, member.CategorySubvalues);
            if (member.SeriesValue is not null)
                Join(seriesGroups, member.SeriesKey, member, member.SeriesValue, null);
            // Cells are keyed by category key and series key, with a null series key for charts
            // without a series.
            if (!cellGroups.TryGetValue((member.CategoryKey, member.SeriesValue is null ? null : member.SeriesKey), out var cell))
                cellGroups[(member.CategoryKey, member.SeriesValue is null ? null : member.SeriesKey)] = cell = new(member.CategoryKey);
            cell.Members.Add(member);
            all.Members.Add(member);
        }
        var categories = Order(categoryGroups.Values, Definition.CategoryLimit);
        var series = Order(seriesGroups.Values, Definition.SeriesLimit);
        // A chart without series has one column of cells, looked up with the null series key.
        IReadOnlyList<string?> seriesKeys = series.Count == 0 ? [null] : [.. series.Select(group => (string?)group.Key)];
        // Each row has one cell per shown series, in series order. For the folded Other category,
        // a cell measures every member of that series whose category is not among the shown ones.
        var cells = categories.Select(category => (IReadOnlyList<IViewEntryValue>)[.. seriesKeys.Select(seriesKey => Total(category.IsOther ? cellGroups.Where(entry => entry.Key.Series == seriesKey && !categories.Any(shown => shown.Key == entry.Key.Category)).SelectMany(entry => entry.Value.Members) : cellGroups.TryGetValue((category.Key, seriesKey), out var cell) ? cell.Members : []))]).ToList();
        // Category and series totals come from Order; the grand total measures every included
        // member.
        return new(
            [.. categories.Select(group => new ChartGroup(group.Key, group.Value ?? ViewEntryNullValue.Instance, group.IsOther, group.Subvalues))],
            [.. series.Select(group => new ChartGroup(group.Key, group.Value ?? ViewEntryNullValue.Instance, group.IsOther, null))],
            cells,
            [.. categories.Select(category => category.Total!)],
            [.. series.Select(group => group.Total!)],
            Total(all.Members),
            ChartInvalidity.None,
            excluded);
    }

    private static void Join(Dictionary<string, Group> groups, string key, Member member, IViewEntryValue? value, IReadOnlyList<IViewEntryValue>? subvalues)
    {
        if (!groups.TryGetValue(key, out var group))
            groups[key] = group = new(key) { Value = value, Subvalues = subvalues };
        group.Members.Add(member);
    }

    /// <summary>
    /// The groups in the chart's order, the ones past the limit folded into one "other" group.
    /// </summary>
    private IReadOnlyList<(string Key, IViewEntryValue? Value, bool IsOther, IReadOnlyList<IViewEntryValue>? Subvalues, IViewEntryValue? Total)> Order(IEnumerable<Group> groups, int? limit)
    {
        // Totals are computed first because largest-first ordering sorts by them.
        foreach (var group in groups)
            group.Total = Total(group.Members);
        // Largest-first sorts by each total's approximate reading, descending, with ties in key
        // order. It is skipped when the category bucket is unset or None and some group holds a
        // date, so unbucketed dates stay in date order. The test reads the category bucket even
        // when ordering series.
        var ordered = Definition.Order is ChartOrder.Largest && !(Definition.CategoryBucket is null or ChartDateBucket.None && groups.Any(group => group.Value is ViewEntryDateTimeValue))
            ? groups.OrderByDescending(group => Measure(group.Total).Approximate).ThenBy(group => group, naturalComparer).ToList()
            : groups.OrderBy(group => group, naturalComparer).ToList();
        // A null limit shows every group. Example: limit 3 with 5 groups shows the first three and
        // folds the last two into Other, whose total is measured over their members together, not
        // summed from their totals.
        var shown = ordered.Take(limit ?? int.MaxValue).Select(group => (group.Key, group.Value, false, group.Subvalues, group.Total)).ToList();
        if (ordered.Count > shown.Count)
            shown.Add((folded, new ViewEntryStringValue("Other"), true, null, Total(ordered.Skip(shown.Count).SelectMany(group => group.Members))));
        return shown;
    }

    /// <summary>
    /// The measure of some members: their count, or the sum, average, median, minimum or maximum of their readings,
    /// of the type of the readings.
    /// </summary>
    private IViewEntryValue Total(IEnumerable<Member> groupMembers)
    {
        var measurements = groupMembers.Select(member => member.Measurement).ToList();
        // Counting returns the number of members, so an empty group gives 0 rather than the null
        // value.
        if (IsCountingValues)
            return new ViewEntryLongValue(measurements.Count);
        if (measurements.Count == 0)
            return ViewEntryNullValue.Instance;
        // The result type follows the first member's reading.
        var type = measurements[0].Type;
        // Readings are sorted ascending so that median, minimum and maximum can index them.
        // Example: the median of 1, 3, 8 and 10 averages the two middle readings 3 and 8, giving
        // 5.5.
        var exacts = measurements.Select(measurement => measurement.Exact).Order().ToList();
        try
        {
            var exact = Definition.Measure switch
            {
                ChartMeasure.Sum => exacts.Sum(),
                ChartMeasure.Average => exacts.Average(),
                ChartMeasure.Median => exacts.Count % 2 == 1 ? exacts[exacts.Count / 2] : (exacts[exacts.Count / 2 - 1] + exacts[exacts.Count / 2]) / 2,
                ChartMeasure.Minimum => exacts[0],
                _ => exacts[^1]
            };
            // A whole Long result stays Long, while a fractional one becomes Decimal; for example,
            // the average of 1 and 2 gives 1.5. A TimeSpan result is cast back to ticks, dropping
            // any fraction.
            return type switch
            {
                ViewEntryValueType.TimeSpan => new ViewEntryTimeSpanValue(TimeSpan.FromTicks((long)exact)),
                ViewEntryValueType.Long when exact == decimal.Truncate(exact) => new ViewEntryLongValue((long)exact),
                ViewEntryValueType.Double => new ViewEntryDoubleValue((double)exact),
                _ => new ViewEntryDecimalValue(exact)
            };
        }
        catch (OverflowException)
        {
            // An overflow, from the decimal sum or from casting the result to long, falls back to
            // double. Sum then adds the approximate readings, and every other measure averages
            // them.
            return new ViewEntryDoubleValue(Definition.Measure switch
            {
                ChartMeasure.Sum => measurements.Sum(measurement => measurement.Approximate),
                _ => measurements.Average(measurement => measurement.Approximate)
            });
        }
    }

    /// <summary>
    /// The numeric reading of a value; a duration is read in ticks.
    /// </summary>
    private static Measurement Measure(IViewEntryValue? value) => value switch
    {
        ViewEntryLongValue number => new() { HasValue = true, Exact = number.Value, Approximate = number.Value, Type = ViewEntryValueType.Long },
        ViewEntryDecimalValue number => new() { HasValue = true, Exact = number.Value, Approximate = (double)number.Value, Type = ViewEntryValueType.Decimal },
        ViewEntryDoubleValue number when double.IsFinite(number.Value) => new() { HasValue = true, Exact = (decimal)number.Value, Approximate = number.Value, Type = ViewEntryValueType.Double },
        ViewEntryTimeSpanValue duration => new() { HasValue = true, Exact = duration.Value.Ticks, Approximate = duration.Value.Ticks, Type = ViewEntryValueType.TimeSpan },
        _ => default
    };

    /// <summary>
    /// A date put in the calendar unit it falls in, in the workspace's time zone.
    /// </summary>
    private IViewEntryValue Bucket(IViewEntryValue? value, ChartDateBucket? bucket)
    {
        // Values that aren't dates, and charts without bucketing, pass through unchanged, with
        // null becoming the null value.
        if (value is not ViewEntryDateTimeValue dateTime || bucket is null or ChartDateBucket.None)
            return value ?? ViewEntryNullValue.Instance;
        var local = TimeZoneInfo.ConvertTime(dateTime.Value, timeZone);
        // The local calendar day, without time of day or offset.
        var day = new DateTime(local.Year, local.Month, local.Day);
        // Examples: with Monday as the first day, a Sunday steps back (0 − 1 + 7) % 7 = 6 days. An
        // August date gives month (8 − 1) / 3 * 3 + 1 = 7, so its quarter starts July 1. Any other
        // bucket value falls to January 1.
        var start = bucket switch
        {
            ChartDateBucket.Day => day,
            ChartDateBucket.Week => day.AddDays(-(((int)day.DayOfWeek - (int)firstDayOfWeek + 7) % 7)),
            ChartDateBucket.Month => new DateTime(day.Year, day.Month, 1),
            ChartDateBucket.Quarter => new DateTime(day.Year, (day.Month - 1) / 3 * 3 + 1, 1),
            _ => new DateTime(day.Year, 1, 1)
        };
        // The offset is the one in force at the bucket's start, which can differ from the original
        // date's offset across a daylight-saving change.
        return new ViewEntryDateTimeValue(new DateTimeOffset(start, timeZone.GetUtcOffset(start)));
    }

    /// <summary>
    /// The key of a value, which orders like the value for dates, numbers and text.
    /// </summary>
    private string KeyOf(IViewEntryValue? value) => value switch
    {
        ViewEntryDateTimeValue dateTime => dateTime.Value.UtcDateTime.ToString("o", CultureInfo.InvariantCulture),
        ViewEntryEntityValue entity => entity.Label + "\u0000" + entity.Id,
        ViewEntryLongValue number => number.Value.ToString("D20", CultureInfo.InvariantCulture),
        null or ViewEntryNullValue => string.Empty,
        _ => Convert.ToString(value.AsObject, CultureInfo.InvariantCulture) ?? string.Empty
    };

    private void Publish(ChartData next)
    {
        // lastPublished is set before the change events are raised.
        lastPublished = next;
        OnPropertyChanging(dataPropertyChangingEventArgs);
        Data = next;
        OnPropertyChanged(dataPropertyChangedEventArgs);
    }

    /// <inheritdoc/>
    public async Task WriteCsvAsync(TextWriter writer)
    {
        // Before the first publish Data is null, and the empty chart is written.
        var chartData = Data ?? ChartData.Empty;
        // Without series the header has one value column, named Value.
        var seriesNames = chartData.Series.Count == 0 ? ["Value"] : chartData.Series.Select(group => ViewCsv.Text(group.Value, timeZone)).ToList();
        await writer.WriteLineAsync(ViewCsv.Line(["Category", .. seriesNames, "Total"])).ConfigureAwait(false);
        // Each row is the category, its cells in series order and its category total, all as text
        // in the chart's time zone.
        for (var index = 0; index < chartData.Categories.Count; ++index)
            await writer.WriteLineAsync(ViewCsv.Line([ViewCsv.Text(chartData.Categories[index].Value, timeZone), .. chartData.Cells[index].Select(cell => ViewCsv.Text(cell, timeZone)), ViewCsv.Text(chartData.CategoryTotals[index], timeZone)])).ConfigureAwait(false);
        // The last row holds the series totals and the grand total.
        await writer.WriteLineAsync(ViewCsv.Line(["Total", .. chartData.SeriesTotals.Select(total => ViewCsv.Text(total, timeZone)), ViewCsv.Text(chartData.GrandTotal, timeZone)])).ConfigureAwait(false);
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            ((INotifyCollectionChanged)perspective.Entities).CollectionChanged -= entitiesCollectionChangedHandler;
            // Unsubscribing first stops new collection signals. Completing the writer ends
            // DrainAsync once the queued signals are read, and later TryWrite calls from member
            // handlers just return false.
            changes.Writer.TryComplete();
            using (gate.EnterScope())
            {
                // Under gate, a pass in progress finishes first. Any later pass sees isReleased
                // and stops before Observe can create new members.
                isReleased = true;
                foreach (var member in members.Values)
                    Release(member);
                members.Clear();
            }
        }
        return true;
    }
}
