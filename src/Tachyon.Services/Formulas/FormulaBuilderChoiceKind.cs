namespace Tachyon.Services.Formulas;

/// <summary>
///   The kinds of entries a formula builder slot offers.
/// </summary>
public enum FormulaBuilderChoiceKind
{
    /// <summary>
    ///   A function to place in an empty slot or use as a new head.
    /// </summary>
    Function,

    /// <summary>
    ///   A typed literal.
    /// </summary>
    Literal,

    /// <summary>
    ///   A view parameter.
    /// </summary>
    Parameter,

    /// <summary>
    ///   A trait.
    /// </summary>
    Trait,

    /// <summary>
    ///   An entity.
    /// </summary>
    Entity,

    /// <summary>
    ///   An intrinsic value.
    /// </summary>
    IntrinsicValue,

    /// <summary>
    ///   An entity scope choice.
    /// </summary>
    EntityScope,

    /// <summary>
    ///   A subject choice.
    /// </summary>
    Subject,

    /// <summary>
    ///   A quote.
    /// </summary>
    Quote
}
