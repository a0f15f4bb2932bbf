using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// Finds the entities the editors work on in the graph.
/// </summary>
internal static class DynamoEntityLookupExtensions
{
    /// <summary>
    /// The entity with the id, of whatever type, or null when the graph has none.
    /// </summary>
    public static IDynamoEntity? TryGetEntity(this IDynamoEntityLookup lookup, Guid id) =>
        (IDynamoEntity?)lookup.TryGetAssignment(id) ?? (IDynamoEntity?)lookup.TryGetListValue(id) ?? (IDynamoEntity?)lookup.TryGetPerson(id)
        ?? (IDynamoEntity?)lookup.TryGetTimeSlice(id) ?? (IDynamoEntity?)lookup.TryGetTrait(id) ?? lookup.TryGetWorkItem(id);

    /// <summary>
    /// The entity with the id in the scope, or null when the graph has none.
    /// </summary>
    public static IDynamoEntity? TryGetEntity(this IDynamoEntityLookup lookup, IEntityScope scope, Guid id) => scope switch
    {
        BuiltInEntityScope { BuiltInType: BuiltInType.Person } => lookup.TryGetPerson(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } => lookup.TryGetWorkItem(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.Assignment } => lookup.TryGetAssignment(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.TimeSlice } => lookup.TryGetTimeSlice(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.Trait } => lookup.TryGetTrait(id),
        _ => lookup.TryGetListValue(id)
    };
}
