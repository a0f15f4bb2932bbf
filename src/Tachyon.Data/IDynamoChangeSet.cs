/*
 * Marks the twenty kinds of change set, from entity creation and deletion through trait value
 * updates to timing and away changes, serialized as a MessagePack union and via a JSON converter.
 * Union keys 0 to 19 are written into serialized data, so changing one would misread data written
 * before.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(DynamoChangeSetJsonConverter))]
[Union(0, typeof(CreateTraits))]
[Union(1, typeof(CreateListValues))]
[Union(2, typeof(CreatePeople))]
[Union(3, typeof(CreateWorkItems))]
[Union(4, typeof(CreateAssignments))]
[Union(5, typeof(CreateTimeSlices))]
[Union(6, typeof(DeleteEntities))]
[Union(7, typeof(UpdateTraitTraitValues))]
[Union(8, typeof(UpdateListValueTraitValues))]
[Union(9, typeof(UpdatePersonTimingTimeSlice))]
[Union(10, typeof(UpdatePersonTraitValues))]
[Union(11, typeof(UpdateWorkItemTraitValues))]
[Union(12, typeof(UpdateAssignmentTraitValues))]
[Union(13, typeof(UpdateTimeSliceTraitValues))]
[Union(14, typeof(UpdateTimeSlicesAssignment))]
[Union(15, typeof(UpdateTimeSliceRange))]
[Union(16, typeof(StartTiming))]
[Union(17, typeof(StopTiming))]
[Union(18, typeof(ChangeTiming))]
[Union(19, typeof(UpdatePersonAway))]
public interface IDynamoChangeSet
{
    DynamoChangeSetType Type { get; }
}
