using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;

namespace Tachyon.Services.Folios.Statuses;

/// <summary>
/// Represents a folio status
/// </summary>
public sealed class FolioStatus : PropertyChangeNotifier, IStatus
{
    /// <summary>
    /// Null when the status has no display data type.
    /// </summary>
    DataType? displayDataType;
    /// <summary>
    /// The editable formula, kept alongside RuntimeFormula, the compiled form used for evaluation.
    /// </summary>
    IFormulaNode formula;
    bool isAlertingByDefault;
    string name;
    /// <summary>
    /// The editable visibility formula; RuntimeVisibility holds the compiled form.
    /// </summary>
    IFormulaNode visibility;

    /// <inheritdoc/>
    public DataType? DisplayDataType { get => displayDataType; private set => Set(ref displayDataType, in value); }

    /// <inheritdoc/>
    public IFormulaNode Formula { get => formula; private set => Set(ref formula, value); }

    /// <inheritdoc/>
    public Guid Id { get; }

    /// <inheritdoc/>
    public bool IsAlertingByDefault { get => isAlertingByDefault; private set => Set(ref isAlertingByDefault, in value); }

    /// <inheritdoc/>
    public string Name { get => name; private set => Set(ref name, value); }

    /// <summary>
    /// The formula
    /// </summary>
    internal IRuntimeFormulaNode RuntimeFormula { get; private set => Set(ref field, value); }

    /// <summary>
    /// The visibility formula
    /// </summary>
    internal IRuntimeFormulaNode RuntimeVisibility { get; private set => Set(ref field, value); }

    /// <inheritdoc/>
    public IFormulaNode Visibility { get => visibility; private set => Set(ref visibility, value); }

    internal FolioStatus(Guid id) => Id = id;

    /// <summary>
    /// Takes a definition with the runtime forms of its formulas and the data type its formula
    /// gives.
    /// </summary>
    internal void Update(StatusDefinition definition, IRuntimeFormulaNode runtimeFormula, IRuntimeFormulaNode runtimeVisibility, DataType? displayDataType)
    {
        Name = definition.Name;
        Formula = definition.Formula;
        Visibility = definition.Visibility!;
        IsAlertingByDefault = definition.IsAlertingByDefault;
        DisplayDataType = displayDataType;
        RuntimeFormula = runtimeFormula;
        RuntimeVisibility = runtimeVisibility;
    }
}
