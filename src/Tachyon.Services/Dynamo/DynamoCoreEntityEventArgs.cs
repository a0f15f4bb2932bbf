/*
 * Event data naming one entity, used by the core's created and deleted events.
 */
namespace Tachyon.Services.Dynamo;

public class DynamoCoreEntityEventArgs : EventArgs
{
    required public IDynamoEntity Entity { get; init; }
}
