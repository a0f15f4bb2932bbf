/*
 * Describes one thing a builder slot can take; Kind decides which of the other properties are set.
 */
using System;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public sealed record FormulaBuilderChoice
{
    public FormulaBuilderChoiceKind Kind { get; init; }
    public FormulaFunction? Function { get; init; }
    public Type? LiteralType { get; init; }
    public Guid? ParameterId { get; init; }
    public DataType? TraitDataType { get; init; }
    public BuiltInType? EntityType { get; init; }
    public IntrinsicValue? IntrinsicValue { get; init; }
    /// <summary>
    /// When set, a scope or subject choice is built on this list trait rather than on EntityType.
    /// </summary>
    public Guid? ListTraitId { get; init; }
}
