/*
 * Holds one timing formula built from a stored definition. The id and kind are fixed at
 * construction. The name, display data type and formula node can be changed from inside the
 * assembly, and each setter goes through the base notifier's SetBackedProperty so that listeners
 * hear of the change.
 */
using Autofac;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios;

public sealed class FolioTimingFormula : PropertyChangeNotifier, ITimingFormula
{
    DataType? displayDataType;
    IFormulaNode? formula;
    string name;

    /// <summary>
    /// The timing formula of a definition.
    /// </summary>
    internal FolioTimingFormula(TimingFormulaDefinition definition)
    {
        Id = definition.Id;
        Kind = definition.Kind;
        name = definition.Name;
        formula = definition.Formula;
    }

    public Guid Id { get; }
    public TimingFormulaKind Kind { get; }
    public string Name { get => name; internal set => SetBackedProperty(ref name, in value); }
    /// <summary>
    /// Starts null, because the constructor copies no display data type from the definition.
    /// </summary>
    public DataType? DisplayDataType { get => displayDataType; internal set => SetBackedProperty(ref displayDataType, in value); }
    public IFormulaNode? Formula { get => formula; internal set => SetBackedProperty(ref formula, in value); }
}
