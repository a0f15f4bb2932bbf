/*
 * Filling in an action pattern. The application holds one answer per question and reports whether
 * it is complete and valid. It also gives the name, predicate, target subject and writes that
 * result. Each answer is set to a trait, set to a formula value, or cleared.
 */
using System.ComponentModel;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

public interface IActionPatternAnswer : INotifyPropertyChanged, INotifyPropertyChanging
{
    IActionPatternApplication Application { get; }

    DataType? DataType { get; }
    bool IsAnswered { get; }
    Guid? ListTraitId { get; }
    Guid? TraitId { get; }
    string? TraitName { get; }
    IFormulaNode? Value { get; }

    /// <summary>
    /// Lets a caller check whether a trait may be set before calling SetTrait with it.
    /// </summary>
    bool CanSetTrait(Guid traitId);

    void Clear();

    void SetTrait(Guid traitId, string? traitName = null);

    void SetValue(IFormulaNode value);
}

public interface IActionPatternApplication : INotifyPropertyChanged, INotifyPropertyChanging
{
    IReadOnlyList<IActionPatternAnswer> Answers { get; }
    bool IsComplete { get; }
    bool IsValid { get; }
    string Name { get; }
    ActionPattern Pattern { get; }
    IFormulaNode? Predicate { get; }
    ITraitSubject? TargetSubject { get; }
    IReadOnlyList<ActionWrite> Writes { get; }
}
