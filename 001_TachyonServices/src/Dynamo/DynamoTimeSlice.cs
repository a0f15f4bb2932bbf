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
    /// Given a value only by the setters; null until first set.
    /// </summary>
    IDynamoAssignment assignment = null!;
    DateTimeOffsetRange range = null!;

    public IDynamoAssignment Assignment { get => assignment; internal set => Set(assignmentChangingEventArgs, assignmentChangedEventArgs, ref assignment, value); }

    public DateTimeOffsetRange Range { get => range; internal set => Set(rangeChangingEventArgs, rangeChangedEventArgs, ref range, value); }
}
