namespace Tachyon.Data;

/// <summary>
/// Declares that the parameters of the specified function overload must be of the same type. This supports some level
/// of type inference when function parameters can be filled in by options, such that the user-configured options
/// are provisionally determined as all being of a specific type that none of them must violate. It also permits
/// immediate validation of a program in the editor rather than just at run-time.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
public sealed class FormulaFunctionOverloadParametersMustBeSameTypeAttribute(int overloadIndex, params int[] parameterIndices) : Attribute
{
    public int OverloadIndex => overloadIndex;

    public int[] ParameterIndices => parameterIndices;
}
