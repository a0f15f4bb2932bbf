/*
 * Holds one time slice of an assignment and raises change notifications for its assignment and its
 * range. Start, end and duration are read straight from the stored range, so they change only when
 * the range does. Only code in the same assembly can set Assignment or Range. A range change
 * raises changing events for each derived value that differs, then the range's own pair, then the
 * matching changed events in reverse order.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;
using System.ComponentModel;

/// <summary>
/// Arguments for creating a slice: its id, the assignment it belongs to, and its time range.
/// </summary>
public readonly record struct DynamoTimeSliceInitArgs
{
    public Guid Id { get; init; }

    public IDynamoAssignment Assignment { get; init; }

    public DateTimeOffsetRange Range { get; init; }
}

public partial class DynamoTimeSlice(DynamoTimeSliceInitArgs args) : DynamoEntity(args), IDynamoTimeSlice
{
    static readonly PropertyChangedEventArgs assignmentChangedEventArgs = new(nameof(Assignment));
    static readonly PropertyChangingEventArgs assignmentChangingEventArgs = new(nameof(Assignment));
    static readonly PropertyChangedEventArgs durationChangedEventArgs = new(nameof(Duration));
    static readonly PropertyChangingEventArgs durationChangingEventArgs = new(nameof(Duration));
    static readonly PropertyChangedEventArgs endChangedEventArgs = new(nameof(End));
    static readonly PropertyChangingEventArgs endChangingEventArgs = new(nameof(End));
    static readonly PropertyChangedEventArgs rangeChangedEventArgs = new(nameof(Range));
    static readonly PropertyChangingEventArgs rangeChangingEventArgs = new(nameof(Range));
    static readonly PropertyChangedEventArgs startChangedEventArgs = new(nameof(Start));
    static readonly PropertyChangingEventArgs startChangingEventArgs = new(nameof(Start));

    /// <summary>
    /// Taken from the init args, then given a value only by the setters.
    /// </summary>
    IDynamoAssignment assignment = args.Assignment;
    DateTimeOffsetRange range = args.Range;

    public IDynamoAssignment Assignment { get => assignment; internal set => Set(assignmentChangingEventArgs, assignmentChangedEventArgs, ref assignment, value); }

    /// <summary>
    /// Changing the range also changes its start, end and duration, so those are announced with it.
    /// </summary>
    public DateTimeOffsetRange Range
    {
        get => range;
        internal set
        {
            var previous = range;
            // An equal range raises no events at all, not even for Range itself.
            if (previous == value)
                return;
            // Each derived value is compared on its own: moving 9:00–10:00 to 10:00–11:00 changes
            // start and end but not duration, so duration raises no events.
            var startChanges = previous.Start != value.Start;
            var endChanges = previous.End != value.End;
            var durationChanges = previous.Length != value.Length;
            if (startChanges)
                OnPropertyChanging(startChangingEventArgs);
            if (endChanges)
                OnPropertyChanging(endChangingEventArgs);
            if (durationChanges)
                OnPropertyChanging(durationChangingEventArgs);
            // Set raises the Range changing and changed events around the store, so listeners see
            // the old derived values before it and the new ones after it.
            Set(rangeChangingEventArgs, rangeChangedEventArgs, ref range, value);
            // The changed events go out in reverse order of the changing ones, so each pair nests
            // around the update.
            if (durationChanges)
                OnPropertyChanged(durationChangedEventArgs);
            if (endChanges)
                OnPropertyChanged(endChangedEventArgs);
            if (startChanges)
                OnPropertyChanged(startChangedEventArgs);
        }
    }

    public TimeSpan Duration => range.Length;

    public DateTimeOffset End => range.End;

    public DateTimeOffset Start => range.Start;
}
