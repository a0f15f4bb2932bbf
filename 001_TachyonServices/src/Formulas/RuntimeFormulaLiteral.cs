namespace Tachyon.Services.Formulas;

/// <summary>
///     Represents a runtime <see cref="ITachyonFormulaLiteral"/>.
/// </summary>
public class RuntimeFormulaLiteral
    : RuntimeFormulaNode,
    IRuntimeFormulaLiteral
{
    /// <summary>
    /// Value is readonly and has no initializer here, so it stays null unless assigned elsewhere.
    /// </summary>
    readonly object value;

    /// <inheritdoc/>
    public object Value { get => value; }
}
