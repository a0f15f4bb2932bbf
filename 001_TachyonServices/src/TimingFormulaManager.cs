using System.ComponentModel;
using Autofac;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using System.Diagnostics.CodeAnalysis;
using Tachyon.Data;

namespace Tachyon.Services;

/// <summary>
/// A formula that computes timing figures for display; Kind decides where it is wired in.
/// </summary>
public interface ITimingFormula : INotifyPropertyChanged, INotifyPropertyChanging
{
    DataType? DisplayDataType { get; }
    IFormulaNode Formula { get; }
    Guid Id { get; }
    TimingFormulaKind Kind { get; }
    string Name { get; }
}

/// <summary>
/// Holds timing formulas; GetSnapshot returns the definitions together with which formula serves
/// each kind.
/// </summary>
public interface ITimingFormulaManager : IDisposable
{
    event EventHandler Changed;
    Task Initialization { get; }

    /// <summary>
    /// The result tells whether the changes were applied.
    /// </summary>
    Task<bool> ApplyTimingFormulaChangesAsync(TimingFormulaChanges changes);
    (IReadOnlyList<TimingFormulaDefinition> Formulas, IReadOnlyDictionary<TimingFormulaKind, Guid> WiredFormulaIds) GetSnapshot();
    ValueTask TerminateAsync();
}
