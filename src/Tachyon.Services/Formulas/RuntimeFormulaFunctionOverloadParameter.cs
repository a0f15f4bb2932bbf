using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///     Represents a runtime <see cref="IRuntimeFormulaFunctionOverload"/> parameter. 
/// </summary>
public class RuntimeFormulaFunctionOverloadParameter
    : IRuntimeFormulaFunctionOverloadParameter
{
    /// <summary>
    /// The constructor sets every field, and the getters read them.
    /// </summary>
    int index;
    Type type = null!;
    FormulaFunctionOverloadParameterType formulaFunctionOverloadParameterType;
    string name = null!;

    public RuntimeFormulaFunctionOverloadParameter(int index, Type type, FormulaFunctionOverloadParameterType formulaFunctionOverloadParameterType, string name)
    {
        this.index = index;
        this.type = type;
        this.formulaFunctionOverloadParameterType = formulaFunctionOverloadParameterType;
        this.name = name;
    }

    /// <inheritdoc/>
    public FormulaFunctionOverloadParameterType FormulaFunctionOverloadParameterType { get => formulaFunctionOverloadParameterType; }

    /// <inheritdoc/>
    public int Index { get => index; }

    /// <inheritdoc/>
    public string Name { get => name; }

    /// <inheritdoc/>
    public Type Type { get => type; }
}
