namespace Tachyon.Services.Views;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Tachyon.Data;

/// <summary>
/// Represents a row in a view snapshot.
/// </summary>
public sealed record ViewPerspectiveSnapshotRow
{

    /// <summary>
    /// Gets the identifier of the entity the row represents.
    /// </summary>
    public Guid EntityId { get; init; }

    /// <summary>
    /// Gets the values of the view row.
    /// </summary>
    public IReadOnlyList<IViewEntryValue> Values { get; init; }
}
