using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Record changes to a person's trait values.
/// </summary>
[MessagePackObject]
public class UpdatePersonTraitValues : IDynamoChangeSet
{
    /// <param name="personId">Person to have trait values updated.</param>
    /// <param name="traitValueChanges">Trait values to change.</param>
    public UpdatePersonTraitValues(
        Guid personId,
        IReadOnlyDictionary<Guid, ITraitValueChange> traitValueChanges)
    {
        // The dictionary is stored as passed with no copy or check. A caller that changes it later
        // also changes this command. An empty dictionary makes a command that changes nothing.
        PersonId = personId;
        TraitValueChanges = traitValueChanges;
    }

    /// <summary>
    /// <see cref="DynamoChangeSetType.UpdatePersonTraitValues"/>.
    /// </summary>
    [Key(0)]
    public DynamoChangeSetType Type => DynamoChangeSetType.UpdatePersonTraitValues;

    /// <summary>
    /// Person to be updated.
    /// </summary>
    [Key(1)]
    public Guid PersonId { get; }

    /// <summary>
    /// Input trait values.
    /// </summary>
    [Key(2)]
    public IReadOnlyDictionary<Guid, ITraitValueChange> TraitValueChanges { get; }
}
