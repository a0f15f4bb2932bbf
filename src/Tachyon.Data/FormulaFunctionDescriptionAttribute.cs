/*
 * Attaches one description string to a field, at most once per field.
 */
namespace Tachyon.Data;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public sealed class FormulaFunctionDescriptionAttribute(string description) : Attribute
{
    public string Description => description;
}
