namespace Tachyon.Services.Formulas;

/// <summary>
///   Fault in a formula function call.
/// </summary>
public enum FormulaCheckFault
{
    /// <summary>
    ///   No fault has been detected.
    /// </summary>
    None,

    /// <summary>
    ///   The number of arguments is wrong.
    /// </summary>
    ArgumentCount,

    /// <summary>
    ///   The number of arguments is correct but no overload matches.
    /// </summary>
    NoMatchingOverload,

    /// <summary>
    ///   A parameter name is not a parameter of the overload.
    /// </summary>
    UnknownParameter
}
