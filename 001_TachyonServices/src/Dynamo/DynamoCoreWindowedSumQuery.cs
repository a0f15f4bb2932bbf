using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;
using Tachyon.Services;
using System.ComponentModel;

/// <summary>
/// Sums values over a time window that is itself read from an entity, so both the ranges and the
/// window can change.
/// </summary>
public sealed class DynamoCoreWindowedSumQuery : SyncDisposable, IDynamoValueQuery
{
    static readonly PropertyChangedEventArgs valueChanged = new(nameof(Value));
    static readonly PropertyChangingEventArgs valueChanging = new(nameof(Value));

    /// <summary>
    /// Scratch list reused under the gate so recomputing does not allocate each time.
    /// </summary>
    readonly List<object?> copy = [];
    readonly DynamoCore core;
    readonly Lock gate;
    readonly IObservableCollectionQuery<object?> ranges;
    long ticks;
    readonly IObservableExpression<IDynamoEntity, DateTimeOffsetRange> window;
    /// <summary>
    /// Set when the window expression faults, so the sum is not computed against a stale range.
    /// </summary>
    bool windowFaulted;
    DateTimeOffsetRange windowRange;
}
