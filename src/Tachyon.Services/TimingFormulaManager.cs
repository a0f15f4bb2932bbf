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
    /// <summary>
    /// The live value of the kind's default formula for what the person times (the work item of the
    /// time slice the person is timing); it follows a switch of timing.
    /// </summary>
    [return: global::Epiforge.Extensions.Expressions.Observable.DisposeWhenDiscarded]
    global::Epiforge.Extensions.Expressions.Observable.IObservableExpression<object?> ObserveTiming(Guid personId, TimingFormulaKind kind);
    ValueTask TerminateAsync();
}
