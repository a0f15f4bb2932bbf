namespace Tachyon.Services.Editors;

/// <summary>
/// An explanation for why an <see cref="IEntityEditorField"/> is read-only.
/// </summary>
public enum EntityEditorFieldReadOnlyReason {
    /// <summary>
    /// The <see cref="IEntityEditorField"/> is not read-only.
    /// </summary>
    None,
    /// <summary>
    /// The value can be set during creation, but not afterward.
    /// </summary>
    CreateOnly,
    /// <summary>
    /// The value is retrieved from the value's <see cref="IValueScope"/>'s <see cref="IValueScope.PersonId"/> and cannot be modified.
    /// </summary>
    Scope,
    /// <summary>
    /// The value is retrieved from the time slice's start or end time, and cannot be modified.
    /// </summary>
    Timing,
    /// <summary>
    /// The value is not the same for all entities and cannot be modified.
    /// </summary>
    MultipleTimeSlices,
    /// <summary>
    /// The field's value is not the same for all entities and cannot be modified.
    /// </summary>
    MultiplePeople,
}
