using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Represents the options to create a <see cref="IViewColumn"/>
/// </summary>
public class ViewColumnOptions
{
    /// <summary>
    /// The formula used to display the value
    /// </summary>
    public required IRuntimeFormulaNode Display { get; init; }

    /// <summary>
    /// The ID of the column
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>
    /// The name of the column
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// The view
    /// </summary>
    public required IView View { get; init; }
}
