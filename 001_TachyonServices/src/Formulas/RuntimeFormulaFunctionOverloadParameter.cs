using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///     Represents a runtime <see cref="IRuntimeFormulaFunctionOverload"/> parameter. 
/// </summary>
public class RuntimeFormulaFunctionOverloadParameter
    : IRuntimeFormulaFunctionOverloadParameter
{
    /// <summary>
    /// Fields are never assigned in this class, so every getter returns the default unless
    /// something outside it sets them; Type and Name are declared non-null regardless.
    /// </summary>
    int index;
    Type type = null!;
    FormulaFunctionOverloadParameterType formulaFunctionOverloadParameterType;
    string name = null!;

    /// <inheritdoc/>
    public FormulaFunctionOverloadParameterType FormulaFunctionOverloadParameterType { get => formulaFunctionOverloadParameterType; }

    /// <inheritdoc/>
    public int Index { get => index; }

    /// <inheritdoc/>
    public string Name { get => name; }

    /// <inheritdoc/>
    public Type Type { get => type; }
}
