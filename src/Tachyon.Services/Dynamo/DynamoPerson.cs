/*
 * A person entity with two observable properties: its away state and its timed slice. Both setters
 * are internal and go through Set with args cached once per class, which raises the matching
 * changing and changed notifications.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;
using System.ComponentModel;

public readonly record struct DynamoPersonInitArgs
{
    public Guid Id { get; init; }
}

public class DynamoPerson(DynamoPersonInitArgs args) : DynamoEntity(args), IDynamoPerson
{
    static readonly PropertyChangedEventArgs awayPropertyChangedEventArgs = new(nameof(Away));
    static readonly PropertyChangingEventArgs awayPropertyChangingEventArgs = new(nameof(Away));
    static readonly PropertyChangedEventArgs timedSlicePropertyChangedEventArgs = new(nameof(TimedSlice));
    static readonly PropertyChangingEventArgs timedSlicePropertyChangingEventArgs = new(nameof(TimedSlice));

    PersonAway? away;
    IDynamoTimeSlice? timedSlice;

    public PersonAway? Away { get => away; internal set => Set(awayPropertyChangingEventArgs, awayPropertyChangedEventArgs, ref away, value); }

    public IDynamoTimeSlice? TimedSlice { get => timedSlice; internal set => Set(timedSlicePropertyChangingEventArgs, timedSlicePropertyChangedEventArgs, ref timedSlice, value); }
}
