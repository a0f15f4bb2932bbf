using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Make the list values given available for access in the system.
/// </summary>
[MessagePackObject]
public class CreateListValues(IReadOnlyList<ListValue> listValues) : IDynamoChangeSet
{
    /// <summary>
    /// Each change set carries a fixed Type so a batch can be told apart by kind when read back.
    /// </summary>
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.CreateListValues;
    [Key(1)] public IReadOnlyList<ListValue> ListValues => listValues;
}
