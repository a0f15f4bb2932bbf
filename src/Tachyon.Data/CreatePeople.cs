using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Make a list of persons available in the data store.
/// </summary>
[MessagePackObject]
public class CreatePeople(IReadOnlyList<Person> people) : IDynamoChangeSet
{
    /// <summary>
    /// Fixed discriminator; People holds the full person records to add.
    /// </summary>
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.CreatePeople;
    [Key(1)] public IReadOnlyList<Person> People => people;
}
