/*
 * Converts change sets to and from JSON using their Type discriminator. Reading parses the whole
 * object into a JsonDocument and fetches Type through GetValue. It then deserializes the same root
 * element as the concrete class that Type names, and throws JsonException for any value with no
 * arm. Writing serializes by runtime type rather than as the interface. Both directions pass the
 * caller's options on, so other registered converters still apply to nested members. A new
 * DynamoChangeSetType member needs its own arm in the switch, or reading it throws.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>Reads a change set from its JSON shape, dispatching on its Type discriminator.</summary>
public class DynamoChangeSetJsonConverter : JsonConverter<IDynamoChangeSet>
{
    /// <summary>
    /// Buffers the whole change set to read Type first, wherever it sits in the object, then deserializes
    /// the same element as the matching type.
    /// </summary>
    public override IDynamoChangeSet? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // ParseValue consumes the entire object from the reader, so the reader ends on the
        // object's closing token as a converter's Read must. Each arm finishes building its result
        // before the using scope disposes the document.
        using var document = JsonDocument.ParseValue(ref reader);
        var element = document.RootElement;

        // Deserializing as the concrete class does not re-enter this converter, which by default
        // matches only the IDynamoChangeSet type itself. The discard arm also catches enum numbers
        // with no named member and puts that value in the exception message.
        return GetValue<DynamoChangeSetType>(element, nameof(IDynamoChangeSet.Type), options) switch
        {
            DynamoChangeSetType.CreateTraits => element.Deserialize<CreateTraits>(options),
            DynamoChangeSetType.CreateListValues => element.Deserialize<CreateListValues>(options),
            DynamoChangeSetType.CreatePeople => element.Deserialize<CreatePeople>(options),
            DynamoChangeSetType.CreateWorkItems => element.Deserialize<CreateWorkItems>(options),
            DynamoChangeSetType.CreateAssignments => element.Deserialize<CreateAssignments>(options),
            DynamoChangeSetType.CreateTimeSlices => element.Deserialize<CreateTimeSlices>(options),
            DynamoChangeSetType.DeleteEntities => element.Deserialize<DeleteEntities>(options),
            DynamoChangeSetType.UpdateTraitTraitValues => element.Deserialize<UpdateTraitTraitValues>(options),
            DynamoChangeSetType.UpdateListValueTraitValues => element.Deserialize<UpdateListValueTraitValues>(options),
            DynamoChangeSetType.UpdatePersonTimingTimeSlice => element.Deserialize<UpdatePersonTimingTimeSlice>(options),
            DynamoChangeSetType.UpdatePersonTraitValues => element.Deserialize<UpdatePersonTraitValues>(options),
            DynamoChangeSetType.UpdateWorkItemTraitValues => element.Deserialize<UpdateWorkItemTraitValues>(options),
            DynamoChangeSetType.UpdateAssignmentTraitValues => element.Deserialize<UpdateAssignmentTraitValues>(options),
            DynamoChangeSetType.UpdateTimeSliceTraitValues => element.Deserialize<UpdateTimeSliceTraitValues>(options),
            DynamoChangeSetType.UpdateTimeSlicesAssignment => element.Deserialize<UpdateTimeSlicesAssignment>(options),
            DynamoChangeSetType.UpdateTimeSliceRange => element.Deserialize<UpdateTimeSliceRange>(options),
            DynamoChangeSetType.StartTiming => element.Deserialize<StartTiming>(options),
            DynamoChangeSetType.StopTiming => element.Deserialize<StopTiming>(options),
            DynamoChangeSetType.ChangeTiming => element.Deserialize<ChangeTiming>(options),
            DynamoChangeSetType.UpdatePersonAway => element.Deserialize<UpdatePersonAway>(options),
            var type => throw new JsonException($"Unknown change set type '{type}'.")
        };
    }

    /// <summary>
    /// Serializes by runtime type so the concrete type's properties, including Type, are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IDynamoChangeSet value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value, value.GetType(), options);

    /// <summary>
    /// Hands the lookup to PresetJsonException.GetValue, passing the label "a change set" along
    /// with the element, property name and options.
    /// </summary>
    private static T GetValue<T>(JsonElement element, string propertyName, JsonSerializerOptions options) =>
        PresetJsonException.GetValue<T>(element, propertyName, options, "a change set");
}
