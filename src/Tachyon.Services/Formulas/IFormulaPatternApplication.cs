using System.ComponentModel;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Defines the application of a built-formula pattern with the answers to its questions.
/// </summary>
public interface IFormulaPatternApplication : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the answers to the pattern’s questions, in the order the pattern asks them.
    /// </summary>
    IReadOnlyList<IFormulaPatternAnswer> Answers { get; }

    /// <summary>
    ///   Gets a value indicating whether parameters can be created in the application.
    /// </summary>
    bool CanCreateParameters { get; }

    /// <summary>
    ///   Gets the formula’s check.
    /// </summary>
    FormulaCheck Check { get; }

    /// <summary>
    ///   Gets the parameters the answers created.
    /// </summary>
    IReadOnlyList<ViewParameterDefinition> CreatedParameters { get; }

    /// <summary>
    ///   Gets the formula the pattern and answers produce, or <see langword="null" /> when there is none.
    /// </summary>
    IFormulaNode? Formula { get; }

    /// <summary>
    ///   Gets a value indicating whether every asked question is answered validly.
    /// </summary>
    bool IsComplete { get; }

    /// <summary>
    ///   Gets a value indicating whether the produced formula is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets the name of the formula.
    /// </summary>
    string? Name { get; }

    /// <summary>
    ///   Gets the pattern the application applies.
    /// </summary>
    FormulaPattern Pattern { get; }

    /// <summary>
    ///   Gets the subject of the application.
    /// </summary>
    BuiltInType? Subject { get; }
}
