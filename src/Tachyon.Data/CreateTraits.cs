using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Make a list of traits available in the data store.
/// </summary>
[MessagePackObject]
public class CreateTraits(IReadOnlyList<Trait> traits) : IDynamoChangeSet
{
    /// <summary>
    /// Fixed discriminator; Traits holds the trait definitions to add.
    /// </summary>
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.CreateTraits;
    [Key(1)] public IReadOnlyList<Trait> Traits => traits;
}
