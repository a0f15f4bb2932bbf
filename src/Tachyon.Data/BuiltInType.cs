namespace Tachyon.Data;

/// <summary>
/// Identifies the engine's built-in entity types, the subject of a trait value or
/// the owner of a time slice.
/// </summary>
public enum BuiltInType
{
    /// <summary>
    /// Members take values from zero in this order.
    /// </summary>
    Person,
    WorkItem,
    Assignment,
    TimeSlice,
    Trait,
    ListValue,
}
