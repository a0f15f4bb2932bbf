using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Specification of a parameter to take in querying a <see cref="View" />.
/// </summary>
[MessagePackObject]
public class ViewParameterDefinition
{
    #region Construction

    /// <param name="id">Parameter identifier.</param>
    /// <param name="name">Name of parameter.</param>
    /// <param name="dataType">Data type of parameter.</param>
    /// <param name="traitId">
    /// If present, the <see cref="Trait" /> to which this parameter is bound for value suggestions during use.
    /// </param>
    public ViewParameterDefinition(Guid id, string name, DataType dataType, Guid? traitId)
    {
        // A null trait id means the parameter has no bound trait for value suggestions. The name
        // and data type are stored without any check.
        this.id = id;
        this.name = name;
        this.dataType = dataType;
        this.traitId = traitId;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Parameter identifier.
    /// </summary>
    [Key(0)]
    public Guid Id => id;

    /// <summary>
    /// Name of parameter.
    /// </summary>
    [Key(1)]
    public string Name => name;

    /// <summary>
    /// Data type of parameter.
    /// </summary>
    [Key(2)]
    public DataType DataType => dataType;

    /// <summary>
    /// If present, the <see cref="Trait" /> to which this parameter is bound for value suggestions during use.
    /// </summary>
    [Key(3)]
    public Guid? TraitId => traitId;

    #endregion

    #region Fields

    /// <summary>
    /// These fields are readonly, so the definition cannot change after it is built. To rename a
    /// parameter, use the ids in the rename map of ViewChanges.
    /// </summary>
    private readonly Guid id;
    private readonly string name;
    private readonly DataType dataType;
    private readonly Guid? traitId;

    #endregion
}
