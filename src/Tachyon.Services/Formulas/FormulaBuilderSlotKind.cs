namespace Tachyon.Services.Formulas;

/// <summary>
///   The kind of content a slot in a formula builder holds.
/// </summary>
public enum FormulaBuilderSlotKind
{
    /// <summary>
    ///   The slot is empty.
    /// </summary>
    Empty,

    /// <summary>
    ///   The slot holds a leaf node.
    /// </summary>
    Leaf,

    /// <summary>
    ///   The slot holds a function call node.
    /// </summary>
    FunctionCall,

    /// <summary>
    ///   The slot holds a quote node.
    /// </summary>
    Quote
}
