namespace Tachyon.Services.Editors;

/// <summary>
/// A determination as to whether the <see cref="IEntityEditorField.CurrentValue"/> is invalid for an <see cref="IEntityEditorField"/>.
/// </summary>
public enum EntityEditorFieldInvalidity {
    /// <summary>
    /// The <see cref="IEntityEditorField.CurrentValue"/> is not invalid.
    /// </summary>
    None,
    /// <summary>
    /// The field value is required, but missing.
    /// </summary>
    Required,
    /// <summary>
    /// A reference to an entity exists, but the entity has been deleted.
    /// </summary>
    ReferenceDeleted,
}
