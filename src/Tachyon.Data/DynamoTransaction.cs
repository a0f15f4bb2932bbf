/*
 * Groups an ordered list of change sets with a reason string and an optional person id.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class DynamoTransaction(
    IReadOnlyList<IDynamoChangeSet> changeSets,
    string reason,
    Guid? personId
)
{
    [Key(0)] public IReadOnlyList<IDynamoChangeSet> ChangeSets => changeSets;
    [Key(1)] public string Reason => reason;
    [Key(2)] public Guid? PersonId => personId;
}
