namespace Tachyon.Services.Formulas;

using Tachyon.Data;

/// <summary>
/// An overload of a runtime formula function.
/// </summary>
public class RuntimeFormulaFunctionOverload : IRuntimeFormulaFunctionOverload
{
    FormulaFunction formulaFunction;
    /// <summary>
    /// Position among the polymorphic overloads of the same function, not among all the function's
    /// overloads.
    /// </summary>
    int index;
    Type returnType;
    DataType dataType;
    IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> parameters;
    /// <summary>
    /// Every parameter listed here has to resolve to one data type; an overload with mixed types
    /// does not match.
    /// </summary>
    IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> parametersMustBeSameType;
    /// <summary>
    /// When set, the return type follows whatever type this parameter resolves to instead of
    /// staying fixed.
    /// </summary>
    IRuntimeFormulaFunctionOverloadParameter? returnTypeFromParameter;

    public RuntimeFormulaFunctionOverload(FormulaFunction formulaFunction, int index, Type returnType, DataType dataType, IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> parameters, IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> parametersMustBeSameType, IRuntimeFormulaFunctionOverloadParameter? returnTypeFromParameter)
    {
        FormulaFunction = this.formulaFunction = formulaFunction;
        Index = this.index = index;
        ReturnType = this.returnType = returnType;
        DataType = this.dataType = dataType;
        Parameters = this.parameters = parameters;
        ParametersMustBeSameType = this.parametersMustBeSameType = parametersMustBeSameType;
        ReturnTypeFromParameter = this.returnTypeFromParameter = returnTypeFromParameter;
    }

    /// <summary>
    /// The formula function.
    /// </summary>
    public FormulaFunction FormulaFunction { get; }

    /// <summary>
    /// The index of the overload within all polymorphic overloads for the formula function.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// The return data type.
    /// </summary>
    public DataType DataType { get; }

    /// <summary>
    /// The overload parameters.
    /// </summary>
    public IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> Parameters { get; }

    /// <summary>
    /// The polymorphic parameters of the overload that must all resolve to the same data type.
    /// </summary>
    public IReadOnlyList<IRuntimeFormulaFunctionOverloadParameter> ParametersMustBeSameType { get; }

    /// <summary>
    /// The return type.
    /// </summary>
    public Type ReturnType { get; }

    /// <summary>
    /// An overload parameter that determines the return type, if any.
    /// </summary>
    public IRuntimeFormulaFunctionOverloadParameter? ReturnTypeFromParameter { get; }
}
