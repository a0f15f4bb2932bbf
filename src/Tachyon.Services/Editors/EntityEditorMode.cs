namespace Tachyon.Services.Editors;

/// <summary>
/// The mode of an <see cref="IEntityEditor"/>.
/// </summary>
public enum EntityEditorMode {
    /// <summary>
    /// The <see cref="IEntityEditor"/> is being used to create one or more <see cref="IDynamoEntity"/> values.
    /// </summary>
    Creating,
    /// <summary>
    /// The <see cref="IEntityEditor"/> is being used to modify one or more <see cref="IDynamoEntity"/> values.
    /// </summary>
    Modifying
}
