/*
 * Sets out how a DynamoTransaction is applied or validated, each both synchronously and
 * asynchronously. Validation returns a rejection code together with a change set index. Default
 * members give the async methods overloads without a token.
 */
using Tachyon.Data;

namespace Tachyon.Services.Dynamo;

public interface IDynamoTransactor
{
    void ApplyTransaction(DynamoTransaction transaction, CancellationToken cancellationToken = default);
    Task ApplyTransactionAsync(DynamoTransaction transaction, CancellationToken cancellationToken);
    (DynamoTransactionRejection Code, int ChangeSetIndex) ValidateTransaction(DynamoTransaction transaction, CancellationToken cancellationToken = default);
    Task<(DynamoTransactionRejection Code, int ChangeSetIndex)> ValidateTransactionAsync(DynamoTransaction transaction, CancellationToken cancellationToken);

    /// <summary>
    /// These forward with a default token, so implementers only write the token-taking versions.
    /// </summary>
    Task ApplyTransactionAsync(DynamoTransaction transaction) =>
        ApplyTransactionAsync(transaction, default);

    Task<(DynamoTransactionRejection Code, int ChangeSetIndex)> ValidateTransactionAsync(DynamoTransaction transaction) =>
        ValidateTransactionAsync(transaction, default);
}
