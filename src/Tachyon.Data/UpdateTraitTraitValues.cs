using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Record changes to a trait's associated <see cref="TraitDefinition"/> or <see cref="DataTypeTraitDefinition"/> trait
/// values.
/// </summary>
[MessagePackObject]
public class UpdateTraitTraitValues : IDynamoChangeSet
{
    /// <param name="traitId">Trait ID to be updated.</param>
    /// <param name="traitValueChanges">Trait values to change.</param>
    public UpdateTraitTraitValues(
        Guid traitId,
        IReadOnlyDictionary<Guid, ITraitValueChange> traitValueChanges)
    {
        // The same shape as the other trait-value commands, but the target is a trait itself. The
        // dictionary is stored as given, with no copy and no validation.
        TraitId = traitId;
        TraitValueChanges = traitValueChanges;
    }

    /// <summary>
    /// <see cref="DynamoChangeSetType.UpdateTraitTraitValues"/>.
    /// </summary>
    [Key(0)]
    public DynamoChangeSetType Type => DynamoChangeSetType.UpdateTraitTraitValues;

    /// <summary>
    /// Trait to be changed.
    /// </summary>
    [Key(1)]
    public Guid TraitId { get; }

    /// <summary>
    /// Input trait values.
    /// </summary>
    [Key(2)]
    public IReadOnlyDictionary<Guid, ITraitValueChange> TraitValueChanges { get; }
}
