namespace Tachyon.Services.Views;

using System;

/// <summary>
/// Represents a column stored in a view snapshot.
/// </summary>
public sealed record ViewPerspectiveSnapshotColumn
{

    /// <summary>
    /// Gets the identifier of the view column.
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// Gets the name of the view column.
    /// </summary>
    public string Name { get; init; }
}
