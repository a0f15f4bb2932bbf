using System.ComponentModel;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Defines a draft of a built-formula pattern under construction, seeded from a formula and adjusted by editing its
///   questions.
/// </summary>
public interface IFormulaPatternDraft : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets or sets the pattern’s description.
    /// </summary>
    string? Description { get; set; }

    /// <summary>
    ///   Gets a value indicating whether the draft can be built into a pattern.
    /// </summary>
    bool IsComplete { get; }

    /// <summary>
    ///   Gets or sets the pattern’s name.
    /// </summary>
    string? Name { get; set; }

    /// <summary>
    ///   Gets the pattern’s questions.
    /// </summary>
    IReadOnlyList<IFormulaPatternDraftQuestion> Questions { get; }

    /// <summary>
    ///   Gets or sets the built-in types whose context the pattern applies in.
    /// </summary>
    IReadOnlyList<BuiltInType>? Subjects { get; set; }

    /// <summary>
    ///   Builds the pattern, or returns null when it cannot be built.
    /// </summary>
    FormulaPattern? Build();
}
