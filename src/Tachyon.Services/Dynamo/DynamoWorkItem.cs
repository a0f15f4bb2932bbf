namespace Tachyon.Services.Dynamo;

/// <summary>
/// A work item; it has nothing beyond its id and the trait values the core keeps for it.
/// </summary>
public class DynamoWorkItem(DynamoWorkItemInitArgs args) : DynamoEntity(args), IDynamoWorkItem
{
}
