namespace Tachyon.Services.Formulas;

/// <summary>
/// Thrown while a formula is evaluated when a function finds no value where it needs one.
/// </summary>
public class FormulaValueMissingException(string message) : Exception(message)
{
}
