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
}
