using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Defines a formula checker.
/// </summary>
public interface IFormulaChecker
{
    /// <summary>
    ///   Checks a formula against the specified context.
    /// </summary>
    FormulaCheck Check(IFormulaNode formula, IFormulaCheckingContext context);
}
