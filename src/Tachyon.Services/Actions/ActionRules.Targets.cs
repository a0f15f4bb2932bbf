using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Actions;

static partial class ActionRules
{
    /// <summary>
    /// The predicate a row of each type an action can target must meet to be written: any row whose
    /// entity type an action formula may target.
    /// </summary>
    internal static IReadOnlyDictionary<BuiltInType, IFormulaNode> TargetPredicates =>
        entityTypes.Values.Where(formulaTargetTypes.Contains).ToDictionary(builtInType => builtInType, _ => (IFormulaNode)new FormulaBooleanNode(true));

    /// <summary>
    /// Whether a checked value can be written to a trait of the data type: a value of the type that
    /// holds it, or for an entity data type the id of such an entity (a list value trait also takes
    /// the list value itself).
    /// </summary>
    internal static bool CanWrite(DataType traitDataType, FormulaCheck value) =>
        value is { IsValid: true, ResultType: { } resultType }
        && (entityTypes.TryGetValue(traitDataType, out var entityType)
            ? (resultType == typeof(Guid) || (traitDataType is DataType.ListValue && resultType == typeof(object))) && (value.ResultEntityType is null || value.ResultEntityType == entityType)
            : valueTypes.TryGetValue(traitDataType, out var valueType) && valueType != typeof(void) && valueType.IsAssignableFrom(resultType));

    /// <summary>
    /// The type a value written to a trait of the data type has: the type that holds it, or for an
    /// entity data type (or an unknown trait) any type, as <see cref="CanWrite"/> takes ids and list values.
    /// </summary>
    internal static Type ValueTypeOf(DataType? traitDataType) =>
        traitDataType is { } dataType && valueTypes.TryGetValue(dataType, out var valueType) && valueType != typeof(void) ? valueType : typeof(object);

    /// <summary>
    /// The predicate and the writes as one tree, a pattern's or an action's, so the one can be matched
    /// against the other: the predicate, then each write's trait and value.
    /// </summary>
    internal static IFormulaNode Join(IFormulaNode? predicate, IReadOnlyList<ActionWrite> writes, IReadOnlySet<Guid> holeIds) =>
        new FormulaFunctionCallNode(FormulaFunction.And,
            [predicate ?? new FormulaBooleanNode(true), .. writes.SelectMany(write => (IFormulaNode[])[new FormulaGuidNode(holeIds.Contains(write.TraitId) ? null : BuiltInType.Trait, write.TraitId), write.Value])]);
}
