namespace Tachyon.Services.Views;

/// <summary>
/// Represents a relationship between a view parameter and a view column.
/// </summary>
public sealed record ViewColumnParameter
{

    /// <summary>
    /// Gets the parameter that will be used for the column.
    /// </summary>
    public IViewParameter Parameter { get; init; }

    /// <summary>
    /// Gets the role this parameter plays when bound to the column.
    /// </summary>
    public ViewColumnParameterRole Role { get; init; }
}
