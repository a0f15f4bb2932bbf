/*
 * Transaction event data that also gives the rejection and the index of the change set that caused
 * it.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;

public class DynamoCoreTransactionRejectedEventArgs : DynamoCoreTransactionEventArgs
{
    public required int OffendingChangeSetIndex { get; init; }
    public required DynamoTransactionRejection Rejection { get; init; }
}
