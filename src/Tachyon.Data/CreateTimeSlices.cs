/*
 * Change set carrying a list of time slices, tagged CreateTimeSlices at key 0.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class CreateTimeSlices(IReadOnlyList<TimeSlice> timeSlices) : IDynamoChangeSet
{
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.CreateTimeSlices;
    [Key(1)] public IReadOnlyList<TimeSlice> TimeSlices => timeSlices;
}
