/*
 * An exception that carries the rejection and the index of the change set that caused it. Both
 * values also appear in its message.
 */
namespace Tachyon.Services.Dynamo;

using Tachyon.Data;

public class DynamoTransactionRejectedException : Exception
{
    readonly DynamoTransactionRejection rejection;
    readonly int offendingChangeSetIndex;

    public DynamoTransactionRejectedException(DynamoTransactionRejection rejection, int offendingChangeSetIndex)
        : base($"The transaction was rejected ({rejection}) at change set {offendingChangeSetIndex}.")
    {
        this.rejection = rejection;
        this.offendingChangeSetIndex = offendingChangeSetIndex;
    }

    public int OffendingChangeSetIndex => offendingChangeSetIndex;

    public DynamoTransactionRejection Rejection => rejection;
}
