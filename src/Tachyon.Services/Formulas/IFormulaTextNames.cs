using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Resolves the names usable in text entry.
/// </summary>
public interface IFormulaTextNames
{
    /// <summary>
    ///   Gets the names usable in the editing context, filtered to a built-in type.
    /// </summary>
    IReadOnlyList<FormulaTextName> GetNames(BuiltInType? builtInType);
}
