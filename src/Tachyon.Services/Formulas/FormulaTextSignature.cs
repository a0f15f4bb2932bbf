namespace Tachyon.Services.Formulas;

using Tachyon.Data;

/// <summary>
/// The signature of a formula function call the caret is within.
/// </summary>
public sealed record FormulaTextSignature
{
    /// <summary>
    /// The function.
    /// </summary>
    public FormulaFunction Function { get; init; }

    /// <summary>
    /// A description of the functionality offered.
    /// </summary>
    public string Description { get; init; }

    /// <summary>
    /// The names of the arguments of the overloads, as if each overload had named all arguments.
    /// </summary>
    public IReadOnlyList<IReadOnlyList<string>> ArgumentNames { get; init; }

    /// <summary>
    /// The index of the argument the caret is within.
    /// </summary>
    public int ActiveArgument { get; init; }
}
