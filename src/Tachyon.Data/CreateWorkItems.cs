using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Make information about work items available in the system.
/// </summary>
[MessagePackObject]
public class CreateWorkItems(IReadOnlyList<WorkItem> workItems) : IDynamoChangeSet
{
    /// <summary>
    /// Fixed discriminator; WorkItems holds the work item records to add.
    /// </summary>
    [Key(0)] public DynamoChangeSetType Type => DynamoChangeSetType.CreateWorkItems;
    [Key(1)] public IReadOnlyList<WorkItem> WorkItems => workItems;
}
