using Tachyon.Data;

using DC = Epiforge.Extensions.Collections;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Represents a runtime formula function call.
/// </summary>
public interface IRuntimeFormulaFunctionCall : IRuntimeFormulaNode, IEquatable<IRuntimeFormulaNode>, IEquatable<IRuntimeFormulaFunctionCall>
{
    /// <summary>
    ///   Gets the arguments of the specified function call.
    /// </summary>
    DC.Specialized.EquatableList<IRuntimeFormulaNode> Arguments { get; }

    /// <summary>
    ///   Gets the formula function of the specified function call.
    /// </summary>
    FormulaFunction FormulaFunction { get; }
}
