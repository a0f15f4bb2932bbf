using System.ComponentModel;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Defines a question over a hole of a formula a draft was seeded from.
/// </summary>
public interface IFormulaPatternDraftQuestion : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the data type of the hole.
    /// </summary>
    DataType DataType { get; }

    /// <summary>
    ///   Gets a value indicating whether the question is asked unconditionally.
    /// </summary>
    bool IsAlwaysAsked { get; }

    /// <summary>
    ///   Gets or sets a value indicating whether the question is asked.
    /// </summary>
    bool IsAsked { get; set; }

    /// <summary>
    ///   Gets the kind of the hole.
    /// </summary>
    FormulaPatternHoleKind Kind { get; }

    /// <summary>
    ///   Gets or sets the question’s label.
    /// </summary>
    string? Label { get; set; }

    /// <summary>
    ///   Gets the subtree the hole stands for in the source formula.
    /// </summary>
    IFormulaNode Original { get; }

    /// <summary>
    ///   Gets or sets the question’s prose.
    /// </summary>
    string? Question { get; set; }
}
