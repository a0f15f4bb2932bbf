namespace Tachyon.Services.Views;

using Tachyon.Data;

/// <summary>
/// Represents the kind of view that lists a selection of entities in the scope of the associated <see cref="IEntityScope"/>.
/// </summary>
public sealed record SelectionViewKind
{

    /// <summary>
    /// Gets the scope in which the member entities are evaluated.
    /// </summary>
    public IEntityScope EntityScope { get; init; }
}
