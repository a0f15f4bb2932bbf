using System.ComponentModel;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Defines an answer to a built-formula pattern question in a pattern application.
/// </summary>
public interface IFormulaPatternAnswer : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the application containing the answer.
    /// </summary>
    IFormulaPatternApplication Application { get; }

    /// <summary>
    ///   Gets a value indicating whether the answer is filled in validly.
    /// </summary>
    bool IsAnswered { get; }

    /// <summary>
    ///   Gets a value indicating whether the answer creates a new parameter.
    /// </summary>
    bool IsParameterCreated { get; }

    /// <summary>
    ///   Gets a value indicating whether the answer’s question is currently asked.
    /// </summary>
    bool IsRelevant { get; }

    /// <summary>
    ///   Gets the ID of the trait of the list parameter named by the answer.
    /// </summary>
    Guid? ListTraitId { get; }

    /// <summary>
    ///   Gets the option the answer names.
    /// </summary>
    FormulaPatternOption Option { get; }

    /// <summary>
    ///   Gets the ID of the view parameter named by the answer.
    /// </summary>
    Guid? ParameterId { get; }

    /// <summary>
    ///   Gets the name of the parameter.
    /// </summary>
    string? ParameterName { get; }

    /// <summary>
    ///   Gets the ID of the trait named by the answer.
    /// </summary>
    Guid? TraitId { get; }

    /// <summary>
    ///   Gets the name of the trait.
    /// </summary>
    string? TraitName { get; }

    /// <summary>
    ///   Gets the value formula of the answer.
    /// </summary>
    IFormulaNode? Value { get; }

    /// <summary>
    ///   Determines whether the option can be chosen.
    /// </summary>
    bool CanChoose(FormulaPatternOption option);

    /// <summary>
    ///   Determines whether the answer can be set to the trait.
    /// </summary>
    bool CanSetTrait(Guid traitId);

    /// <summary>
    ///   Chooses the option named by the answer.
    /// </summary>
    void Choose(FormulaPatternOption option);

    /// <summary>
    ///   Empties the answer.
    /// </summary>
    void Clear();

    /// <summary>
    ///   Declares a new view parameter of the answer’s required type.
    /// </summary>
    void CreateParameter(string name);

    /// <summary>
    ///   Sets the answer to the trait.
    /// </summary>
    void SetTrait(Guid traitId, string? traitName = null);

    /// <summary>
    ///   Sets the value of the answer.
    /// </summary>
    void SetValue(IFormulaNode value);

    /// <summary>
    ///   Reuses an existing view parameter of the answer’s required type.
    /// </summary>
    void UseParameter(Guid parameterId);
}
