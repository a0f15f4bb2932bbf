/*
 * Holds a work item as an identifier plus its trait values keyed by Guid, serialized by
 * MessagePack under keys 0 and 1 and exposed read-only through the IEntity members.
 */
using MessagePack;

namespace Tachyon.Data;

/// <inheritdoc cref="IEntity" />
[MessagePackObject]
public class WorkItem : IEntity
{
    #region Construction

    /// <param name="id"><see cref="Id" />.</param>
    /// <param name="traitValues"><see cref="TraitValues" />.</param>
    public WorkItem(Guid id, IReadOnlyDictionary<Guid, ITraitValue> traitValues)
    {
        this.id = id;
        // The caller's dictionary reference is kept as given and returned by TraitValues.
        this.traitValues = traitValues;
    }

    #endregion

    #region Properties

    /// <inheritdoc cref="IEntity.Id" />
    [Key(0)]
    public Guid Id => id;

    /// <inheritdoc cref="IEntity.TraitValues" />
    [Key(1)]
    public IReadOnlyDictionary<Guid, ITraitValue> TraitValues => traitValues;

    #endregion

    #region Fields

    private readonly Guid id;
    private readonly IReadOnlyDictionary<Guid, ITraitValue> traitValues;

    #endregion
}
