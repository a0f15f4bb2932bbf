namespace Tachyon.Services.Dynamo;

/// <summary>
/// Represents an exception thrown when an operation involving multiple related Dynamo entities (for example <see cref="ITachyonDataService.SaveChangesAsync(CancellationToken)"/>) finds that doing so failed for one or more entities.
/// </summary>
public class DynamoAggregateFaultException : Exception {
    /// <summary>
    /// Holds the entities whose operation failed, exposed read-only through FaultedEntities.
    /// </summary>
    IReadOnlyList<IDynamoEntity> faultedEntities;

    /// <summary>
    /// Gets a read-only list of <see cref="IDynamoEntity"/> that experienced the faults.
    /// </summary>
    public IReadOnlyList<IDynamoEntity> FaultedEntities => faultedEntities;
}
