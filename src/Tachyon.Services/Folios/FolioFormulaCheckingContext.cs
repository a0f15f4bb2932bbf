using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios;

/// <summary>
///   A static formula checking context backed by a Dynamo core.
/// </summary>
public sealed partial class FolioFormulaCheckingContext : IFormulaCheckingContext
{
    /// <summary>
    /// Stays null until a core is supplied. Lookups against it have nothing to resolve before then.
    /// </summary>
    IDynamoCore? core;
    IReadOnlyDictionary<Guid, DataType>? parameterDataTypesById;

    /// <summary>
    /// A context whose traits are those of the core, with the data types of the parameters by id.
    /// </summary>
    public FolioFormulaCheckingContext(IDynamoCore? core, IReadOnlyDictionary<Guid, DataType>? parameterDataTypesById = null)
    {
        this.core = core;
        this.parameterDataTypesById = parameterDataTypesById;
    }

    /// <inheritdoc/>
    public DataType? GetParameterDataType(Guid parameterId) =>
        parameterDataTypesById?.TryGetValue(parameterId, out var dataType) is true ? dataType : null;

    /// <inheritdoc/>
    public DataType? GetTraitDataType(Guid traitId) =>
        core?.TryGetTrait(traitId)?.DataType;

    /// <inheritdoc/>
    public ITraitSubject? GetTraitSubject(Guid traitId) =>
        core?.TryGetTrait(traitId)?.Subject.Match<ITraitSubject>(type => new BuiltInTraitSubject(Enum.GetValues<BuiltInType>().First(builtInType => RuntimeFormulaIntrinsicValue.GetEntityInterface(builtInType) == type)), trait => new TraitTraitSubject(trait.Id));
}
