/*
 * Describes one parameter of one overload on a field, with its type, kind and name; a field may
 * carry many, one for each overload and position.
 */
namespace Tachyon.Data;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
public sealed class FormulaFunctionOverloadParameterAttribute : Attribute
{
    private int overloadIndex;
    private int parameterIndex;
    private Type type;
    private FormulaFunctionOverloadParameterType parameterType;
    private string name;

    /// <summary>
    /// The overload index and parameter index together locate this parameter; the position should
    /// line up with the order in FormulaFunctionCallNode.Parameters.
    /// </summary>
    public FormulaFunctionOverloadParameterAttribute(int overloadIndex, int parameterIndex, Type type, FormulaFunctionOverloadParameterType parameterType, string name)
    {
        this.overloadIndex = overloadIndex;
        this.parameterIndex = parameterIndex;
        this.type = type;
        this.parameterType = parameterType;
        this.name = name;
    }

    /// <summary>
    /// Name is the only settable member, so it can also be given as a named attribute argument;
    /// setting it to null throws ArgumentNullException.
    /// </summary>
    public string Name { get => name; set => name = value ?? throw new ArgumentNullException(nameof(Name)); }

    public int OverloadIndex => overloadIndex;

    public int ParameterIndex => parameterIndex;

    public FormulaFunctionOverloadParameterType ParameterType => parameterType;

    public Type Type => type;
}
