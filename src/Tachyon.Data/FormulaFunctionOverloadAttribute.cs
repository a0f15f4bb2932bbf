/*
 * Describes one overload of a field by index, with its return type and data type; a field may
 * carry several.
 */
namespace Tachyon.Data;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
public sealed class FormulaFunctionOverloadAttribute(int overloadIndex, Type returnType, DataType dataType) : Attribute
{
    public DataType DataType => dataType;

    public int OverloadIndex => overloadIndex;

    public Type ReturnType => returnType;
}
