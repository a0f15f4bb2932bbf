namespace Tachyon.Services;

using System;

/// <summary>
/// Defines the configurable options for the service.
/// </summary>
public class ListValueTraitConventionsOptions
{

    /// <summary>
    /// Gets the identifier of the field display order trait.
    /// </summary>
    public required Guid FieldDisplayOrderTraitId { get; init; }

    /// <summary>
    /// Gets the identifier of the field name trait.
    /// </summary>
    public required Guid FieldNameTraitId { get; init; }

    /// <summary>
    /// Gets the identifier of the selection name trait.
    /// </summary>
    public required Guid SelectionNameTraitId { get; init; }

}
