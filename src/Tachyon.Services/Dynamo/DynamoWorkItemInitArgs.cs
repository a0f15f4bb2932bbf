/*
 * Init args for a work item entity, carrying only its id.
 */
namespace Tachyon.Services.Dynamo;

public readonly record struct DynamoWorkItemInitArgs
{
    public Guid Id { get; init; }
}
