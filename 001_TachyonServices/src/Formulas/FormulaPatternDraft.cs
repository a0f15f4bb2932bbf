using Epiforge.Extensions.Components;
namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using System.Linq.Expressions;
using Optimizely;
using Tachyon.Data;

/// <summary>
/// Proposes a parameterized <see cref="FormulaPattern"/> from a formula.
/// </summary>
public sealed class FormulaPatternDraft : PropertyChangeNotifier, IFormulaPatternDraft
{
    /// <summary>
    /// Maps a built-in entity type to the data type a parameter gets when the question holds a
    /// reference to that entity.
    /// </summary>
    static readonly IReadOnlyDictionary<BuiltInType, DataType> entityDataTypes;
    /// <summary>
    /// Maps the runtime type of a literal constant to the data type of the parameter it becomes.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, DataType> literalDataTypes;

    readonly IFormulaCheckingContext context;
    string? description;
    readonly IFormulaNode formula;
    bool isComplete;
    string name;
    /// <summary>
    /// The built-in type the starting formula was written against.
    /// </summary>
    readonly BuiltInType subject;
    IReadOnlyList<BuiltInType> subjects;

    /// <summary>
    /// An optional description of what the pattern matches.
    /// </summary>
    public string? Description
    {
        get => description;
        // SetValue raises change notification only when the value actually changes.
        set => SetValue(ref description, value);
    }

    /// <summary>
    /// <c>true</c> when the analyst has finished defining the pattern.
    /// </summary>
    public bool IsComplete
    {
        get => isComplete;
        private set => SetValue(ref isComplete, value);
    }

    /// <summary>
    /// The name of the proposed pattern.
    /// </summary>
    public string Name
    {
        get => name;
        set => SetValue(ref name, value);
    }

    /// <summary>
    /// The parameters extracted from the formula, in the order the questions are asked.
    /// </summary>
    public IReadOnlyList<IFormulaPatternDraftQuestion> Questions { get; }

    /// <summary>
    /// The home built-in types the recognized formula may apply to.
    /// </summary>
    public IReadOnlyList<BuiltInType> Subjects
    {
        get => subjects;
        set => SetValue(ref subjects, value);
    }
}
