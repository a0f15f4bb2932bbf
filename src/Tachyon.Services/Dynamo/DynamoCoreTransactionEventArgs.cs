/*
 * Event data carrying one transaction, used when a transaction is applying or applied.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;

public class DynamoCoreTransactionEventArgs : EventArgs
{
    required public DynamoTransaction Transaction { get; init; }
}
