using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// Finds the entities the editors work on in the graph.
/// </summary>
internal static class DynamoEntityLookupExtensions
{
    /// <summary>
    /// The entity with the id, of whatever type, or null when the graph has none.
    /// </summary>
    public static IDynamoEntity? TryGetEntity(this IDynamoEntityLookup lookup, Guid id) =>
        (IDynamoEntity?)lookup.TryGetAssignment(id) ?? (IDynamoEntity?)lookup.TryGetListValue(id) ?? (IDynamoEntity?)lookup.TryGetPerson(id)
        ?? (IDynamoEntity?)lookup.TryGetTimeSlice(id) ?? (IDynamoEntity?)lookup.TryGetTrait(id) ?? lookup.TryGetWorkItem(id);

    /// <summary>
    /// The entity with the id in the scope, or null when the graph has none.
    /// </summary>
    public static IDynamoEntity? TryGetEntity(this IDynamoEntityLookup lookup, IEntityScope scope, Guid id) => scope switch
    {
        BuiltInEntityScope { BuiltInType: BuiltInType.Person } => lookup.TryGetPerson(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } => lookup.TryGetWorkItem(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.Assignment } => lookup.TryGetAssignment(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.TimeSlice } => lookup.TryGetTimeSlice(id),
        BuiltInEntityScope { BuiltInType: BuiltInType.Trait } => lookup.TryGetTrait(id),
        _ => lookup.TryGetListValue(id)
    };

    /// <summary>
    /// The values (ids in place of entities) of the traits describing the entity's kind that the
    /// entity has, by trait id.
    /// </summary>
    public static Dictionary<Guid, object> TraitValuesOf(this IDynamoQueryable core, IDynamoEntity entity, ITraitSubject subject)
    {
        using var traits = core.QueryEntities(new BuiltInEntityScope(BuiltInType.Trait));
        var values = new Dictionary<Guid, object>();
        foreach (var trait in traits.OfType<IDynamoTrait>().ToList())
        {
            using var subjectQuery = core.QueryIntrinsicValue(trait, IntrinsicValue.TraitSubject, scalarMode: QueryScalarMode.First);
            if (!subject.Equals(subjectQuery.Value as ITraitSubject))
                continue;
            using var valueQuery = core.QueryTraitValue(entity, trait, scalarMode: QueryScalarMode.First);
            if (valueQuery.Value is { } value)
                values[trait.Id] = value is IDynamoEntity valueEntity ? valueEntity.Id : value;
        }
        return values;
    }

    /// <summary>
    /// A context checking formulas against the graph's traits (and the parameters given).
    /// </summary>
    public static FormulaCheckingContext CheckingContextOf(this IDynamoQueryable core, IReadOnlyDictionary<Guid, DataType>? parameters = null)
    {
        using var query = core.QueryEntities(new BuiltInEntityScope(BuiltInType.Trait));
        var traits = query.OfType<IDynamoTrait>().ToList();
        return new(parameters ?? new Dictionary<Guid, DataType>(), traits.ToDictionary(trait => trait.Id, trait => trait.DataType), traits.ToDictionary(trait => trait.Id, trait =>
        {
            using var subjectQuery = core.QueryIntrinsicValue(trait, IntrinsicValue.TraitSubject, scalarMode: QueryScalarMode.First);
            return (ITraitSubject)subjectQuery.Value;
        }));
    }

    /// <summary>
    /// The type of the graph's entities of a scope, which formulas about them start from.
    /// </summary>
    public static Type EntityTypeOf(IEntityScope scope) => scope switch
    {
        BuiltInEntityScope { BuiltInType: BuiltInType.Person } => typeof(IDynamoPerson),
        BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } => typeof(IDynamoWorkItem),
        BuiltInEntityScope { BuiltInType: BuiltInType.Assignment } => typeof(IDynamoAssignment),
        BuiltInEntityScope { BuiltInType: BuiltInType.TimeSlice } => typeof(IDynamoTimeSlice),
        BuiltInEntityScope { BuiltInType: BuiltInType.Trait } => typeof(IDynamoTrait),
        _ => typeof(IDynamoListValue)
    };

    /// <summary>
    /// The subject of the traits describing the entities of a scope.
    /// </summary>
    public static ITraitSubject TraitSubjectOf(IEntityScope scope) => scope switch
    {
        BuiltInEntityScope { BuiltInType: var builtInType } => new BuiltInTraitSubject(builtInType),
        TraitEntityScope { TraitId: var traitId } => new TraitTraitSubject(traitId),
        _ => throw new ArgumentOutOfRangeException(nameof(scope))
    };
}
