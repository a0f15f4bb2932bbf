using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Provides a contract for a runtime formula function catalog.
/// </summary>
public interface IRuntimeFormulaFunctionCatalog
{
    /// <summary>
    ///   Gets the descriptions of the formula functions by their enumeration members.
    /// </summary>
    IReadOnlyDictionary<FormulaFunction, string> FormulaFunctionDescriptions { get; }
    
    /// <summary>
    ///   Gets the formula function overloads.
    /// </summary>
    IReadOnlyList<IRuntimeFormulaFunctionOverload> FormulaFunctionOverloads { get; }
    
    /// <summary>
    ///   Gets the formula function overloads by their corresponding formula function enumeration member.
    /// </summary>
    IReadOnlyDictionary<FormulaFunction, IReadOnlyList<IRuntimeFormulaFunctionOverload>> FormulaFunctionOverloadsByFunction { get; }
    
    /// <summary>
    ///   Gets the formula function overloads by their return types.
    /// </summary>
    IReadOnlyDictionary<Type, IReadOnlyList<IRuntimeFormulaFunctionOverload>> FormulaFunctionOverloadsByReturnType { get; }
    
    /// <summary>
    ///   Gets the polymorphic formula function overloads.
    /// </summary>
    IReadOnlyList<IRuntimeFormulaFunctionOverload> PolymorphicFormulaFunctionOverloads { get; }
}
