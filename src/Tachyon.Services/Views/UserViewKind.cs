namespace Tachyon.Services.Views;

using Tachyon.Data;

/// <summary>
/// Represents the kind of view associated with an application user in the scope of the associated <see cref="IEntityScope"/>.
/// </summary>
public sealed record UserViewKind
{

    /// <summary>
    /// Gets the scope in which the view is evaluated.
    /// </summary>
    public IEntityScope EntityScope { get; init; }
}
