/*
 * Marks that the given overload of a field returns the same type as its parameter at the given
 * index.
 */
namespace Tachyon.Data;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
public sealed class FormulaFunctionOverloadReturnTypeMatchesParameterTypeAttribute
    (int overloadIndex, int parameterIndex) : Attribute
{
    public int OverloadIndex => overloadIndex;

    public int ParameterIndex => parameterIndex;
}
