using Tachyon.Data;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Represents the options to create a <see cref="IViewParameter"/>
/// </summary>
public class ViewParameterOptions
{
    /// <summary>
    /// The data type of the parameter value
    /// </summary>
    public DataType DataType { get; init; } = DataType.SingleLineText;

    /// <summary>
    /// The ID of the parameter
    /// </summary>
    public Guid Id { get; init; }

    /// <summary>
    /// The name of the parameter
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// The ID of the optional trait to which the parameter pertains
    /// </summary>
    public Guid? TraitId { get; init; }

    /// <summary>
    /// The view
    /// </summary>
    public required IView View { get; init; }
}
