namespace Tachyon.Services.Formulas;

using System.Collections.Immutable;
using Tachyon.Data;

/// <summary>
/// A catalog of runtime formula functions.
/// </summary>
public class RuntimeFormulaFunctionCatalog : IRuntimeFormulaFunctionCatalog
{
    /// <summary>
    /// Descriptions of formula functions available.
    /// </summary>
    public IReadOnlyDictionary<FormulaFunction, string> FormulaFunctionDescriptions { get; }

    /// <summary>
    /// The formula function overloads available.
    /// </summary>
    public IReadOnlyList<IRuntimeFormulaFunctionOverload> FormulaFunctionOverloads { get; }

    /// <summary>
    /// The formula function overloads available, grouped by function.
    /// </summary>
    public IReadOnlyDictionary<FormulaFunction, IReadOnlyList<IRuntimeFormulaFunctionOverload>> FormulaFunctionOverloadsByFunction { get; }

    /// <summary>
    /// The distinct formula function overloads available, grouped by return type.
    /// </summary>
    public IReadOnlyDictionary<Type, IReadOnlyList<IRuntimeFormulaFunctionOverload>> FormulaFunctionOverloadsByReturnType { get; }

    /// <summary>
    /// All polymorphic formula function overloads, from every formula function that has any.
    /// </summary>
    public IReadOnlyList<IRuntimeFormulaFunctionOverload> PolymorphicFormulaFunctionOverloads { get; }
}
