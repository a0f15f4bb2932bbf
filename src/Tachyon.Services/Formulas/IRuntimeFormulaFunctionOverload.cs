using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Represents a formula function overload.
/// </summary>
public interface IRuntimeFormulaFunctionOverload
{
    /// <summary>
    ///   Gets the formula function of the specified formula function overload.
    /// </summary>
    FormulaFunction FormulaFunction { get; }
    
    /// <summary>
    ///   Gets the index of the specified formula function overload.
    /// </summary>
    int Index { get; }

    /// <summary>
    ///   Gets the data type of the specified runtime formula function overload.
    /// </summary>
    DataType DataType { get; }

    /// <summary>
    ///   Gets the parameters of the specified formula function overload.
    /// </summary>
    IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> Parameters { get; }

    /// <summary>
    ///   Gets the parameters of the specified formula function overload that must be of the same type.
    /// </summary>
    IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> ParametersMustBeSameType { get; }

    /// <summary>
    ///   Gets the return type of the specified runtime formula function overload.
    /// </summary>
    Type ReturnType { get; }

    /// <summary>
    ///   Gets the parameter that determines the return type of the specified formula function overload.
    /// </summary>
    IRuntimeFormulaFunctionOverloadParameter ReturnTypeFromParameter { get; }
}
