namespace Tachyon.Services.Views;

using System.Collections.Generic;
using System.Collections.Immutable;
using Tachyon.Data;

/// <summary>
/// Represents a snapshot of a view result in a perspective.
/// </summary>
public sealed record ViewPerspectiveSnapshot
{

    /// <summary>
    /// Gets the columns defining the snapshot.
    /// </summary>
    public IReadOnlyList<ViewPerspectiveSnapshotColumn> Columns { get; init; }

    /// <summary>
    /// Gets the snapshot rows.
    /// </summary>
    public IReadOnlyList<ViewPerspectiveSnapshotRow> Rows { get; init; }
}
