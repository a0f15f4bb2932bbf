/*
 * Change set of type DeleteEntities that carries a list of entity ids.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public class DeleteEntities(
    IReadOnlyList<Guid> ids
) : IDynamoChangeSet
{
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.DeleteEntities;
    [Key(1)] public IReadOnlyList<Guid> Ids => ids;
}
