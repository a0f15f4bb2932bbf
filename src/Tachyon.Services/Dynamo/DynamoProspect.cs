/*
 * Holds an entity and a release action. The action runs at most once, on the first Dispose, even
 * when Dispose is called from several threads.
 */
namespace Tachyon.Services.Dynamo;

using System.Threading;

public sealed class DynamoProspect<TEntity>(TEntity entity, Action release) : IDisposable
    where TEntity : IDynamoEntity
{
    int isReleased;
    readonly Action release = release;

    public TEntity Entity { get; } = entity;

    public void Dispose()
    {
        // The atomic exchange lets only the first caller see zero, so later or concurrent calls do
        // nothing.
        if (Interlocked.Exchange(ref isReleased, 1) == 0)
            release();
    }
}
