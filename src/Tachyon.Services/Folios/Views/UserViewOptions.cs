using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Represents the options to create a user view
/// </summary>
public class UserViewOptions : ViewOptions
{
    /// <summary>
    /// The view columns
    /// </summary>
    public IReadOnlyList<(Guid Id, string Name, IRuntimeFormulaNode Formula)> Columns { get; init; } = [];

    /// <summary>
    /// <see langword="true"/> to create the view in the store immediately
    /// </summary>
    public bool CreateInStore { get; init; }

    /// <summary>
    /// The entity scope of the view
    /// </summary>
    public required IEntityScope EntityScope { get; init; }

    /// <summary>
    /// The ID of the view
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>
    /// <see langword="true"/> to alert to status changes in this view by default
    /// </summary>
    public bool IsAlertingByDefault { get; init; }

    /// <summary>
    /// The name of the view
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// The view parameters
    /// </summary>
    public IReadOnlyDictionary<Guid, (string Name, DataType DataType, Guid? TraitId)> Parameters { get; init; } = new Dictionary<Guid, (string Name, DataType DataType, Guid? TraitId)>();

    /// <summary>
    /// The view predicate
    /// </summary>
    public IRuntimeFormulaNode Predicate { get; init; }

    /// <summary>
    /// The view visibility
    /// </summary>
    public IRuntimeFormulaNode Visibility { get; init; }
}
