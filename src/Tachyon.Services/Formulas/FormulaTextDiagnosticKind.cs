namespace Tachyon.Services.Formulas;

/// <summary>
///   The kind of a formula text diagnostic.
/// </summary>
public enum FormulaTextDiagnosticKind
{
    /// <summary>
    /// Each diagnostic kind below names one way formula text fails to parse or check.
    /// </summary>
    UnexpectedCharacter,
    UnexpectedToken,
    UnexpectedEnd,
    UnterminatedString,
    UnterminatedName,
    UnterminatedLiteral,
    InvalidLiteral,
    UnknownFunction,
    UnknownName,
    AmbiguousName,
    /// <summary>
    /// These three kinds mirror the call faults of the checker's FormulaCheckFault values.
    /// </summary>
    ArgumentCount,
    NoMatchingOverload,
    UnknownParameter,
    WrongResultType
}
