/*
 * Event data naming one trait value that was created, updated or deleted.
 */
namespace Tachyon.Services.Dynamo;

public class DynamoCoreTraitValueEventArgs : EventArgs
{
    required public IDynamoTraitValue TraitValue { get; init; }
}
