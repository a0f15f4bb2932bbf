/*
 * Keeps a running total of how much time a live collection of ranges overlaps a live window range.
 * A change to the collection or to the window calls Sum, which snapshots both under the gate,
 * computes the overlap in ticks, and raises changing and changed for Value only when the total or
 * the fault state differs. Value reads the stored total under the same gate and gives null while
 * the window faults. Dispose unsubscribes and then disposes both live sources, which this object
 * owns.
 */
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;
using Tachyon.Services;
using System.ComponentModel;

public sealed class DynamoCoreWindowedSumQuery : SyncDisposable, IDynamoValueQuery
{
    static readonly PropertyChangedEventArgs valueChanged = new(nameof(Value));
    static readonly PropertyChangingEventArgs valueChanging = new(nameof(Value));

    /// <summary>
    /// A reusable buffer, cleared at the start of each Sum and filled with a snapshot of the ranges
    /// so the total is computed over a fixed list.
    /// </summary>
    readonly List<object?> copy = [];
    readonly DynamoCore core;
    /// <summary>
    /// Guards copy, ticks, windowFaulted and windowRange, the state shared between Sum and Value.
    /// </summary>
    readonly Lock gate;
    readonly IObservableCollectionQuery<object?> ranges;
    long ticks;
    readonly IObservableExpression<IDynamoEntity, DateTimeOffsetRange> window;
    bool windowFaulted;
    DateTimeOffsetRange windowRange;

    /// <summary>
    /// Takes ownership of the live values and window, summing again whenever either changes.
    /// </summary>
    public DynamoCoreWindowedSumQuery(DynamoCore core, IObservableCollectionQuery<object?> ranges, IObservableExpression<IDynamoEntity, DateTimeOffsetRange> window)
    {
        this.core = core;
        this.ranges = ranges;
        this.window = window;
        gate = new();
        ranges.CollectionChanged += HandleRangesCollectionChanged;
        window.PropertyChanged += HandleWindowPropertyChanged;
        // Computes the first total. The fields start at zero ticks and not faulted, so a first
        // result of zero with a working window raises no events.
        Sum();
    }

    /// <summary>
    /// The time the ranges spend inside the window, or null while the window faults.
    /// </summary>
    public object? Value
    {
        get
        {
            lock (gate)
                return windowFaulted ? null : TimeSpan.FromTicks(ticks);
        }
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            ranges.CollectionChanged -= HandleRangesCollectionChanged;
            window.PropertyChanged -= HandleWindowPropertyChanged;
            ranges.Dispose();
            window.Dispose();
        }
        return true;
    }

    void HandleRangesCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => Sum();

    void HandleWindowPropertyChanged(object? sender, PropertyChangedEventArgs e) => Sum();

    /// <summary>
    /// Adds up how much of each range falls inside the window; a value that is not a range adds
    /// nothing.
    /// </summary>
    void Sum()
    {
        long nextTicks;
        bool nextWindowFaulted;
        lock (gate)
        {
            copy.Clear();
            copy.AddRange(ranges);
            (var fault, windowRange) = window.Evaluation;
            nextWindowFaulted = fault is not null;
            // Each range adds the gap from the later start to the earlier end, with anything below
            // zero counted as zero. For example, a range from 9:00 to 11:00 and a window from
            // 10:00 to 12:00 give 11:00 − 10:00, one hour; a range from 13:00 to 14:00 gives −1
            // hour, which counts as zero. Values that are not ranges are skipped by OfType.
            nextTicks = nextWindowFaulted ? 0 : copy.OfType<DateTimeOffsetRange>().Sum(range =>
                Math.Max(0, ((range.End < windowRange.End ? range.End : windowRange.End) - (range.Start > windowRange.Start ? range.Start : windowRange.Start)).Ticks));
            // When neither the total nor the fault state changed, no events are raised.
            if (nextTicks == ticks && nextWindowFaulted == windowFaulted)
                return;
        }
        // Changing is raised before the new values are stored, so its handlers still read the old
        // Value. Changed is raised only after the store.
        OnPropertyChanging(valueChanging);
        lock (gate)
        {
            ticks = nextTicks;
            windowFaulted = nextWindowFaulted;
        }
        OnPropertyChanged(valueChanged);
    }
}
