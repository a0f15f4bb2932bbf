// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
using System.Runtime.CompilerServices;

namespace Epiforge.Extensions.Components;

/// <summary>
/// Makes a <see cref="SynchronizationContext"/> awaitable: <c>await context;</c> continues on that context.
/// </summary>
public static class SynchronizationContextExtensions
{
    /// <summary>
    /// Gets an awaiter that continues on <paramref name="synchronizationContext"/>.
    /// </summary>
    public static SynchronizationContextAwaiter GetAwaiter(this SynchronizationContext synchronizationContext) =>
        new(synchronizationContext);
}

/// <summary>
/// Awaits a switch to a <see cref="SynchronizationContext"/>; it completes at once when the caller is
/// already on that context, and otherwise posts the continuation to it.
/// </summary>
public readonly struct SynchronizationContextAwaiter(SynchronizationContext synchronizationContext) : INotifyCompletion
{
    /// <summary>
    /// Gets whether the caller is already on the context.
    /// </summary>
    public bool IsCompleted => SynchronizationContext.Current == synchronizationContext;

    /// <summary>
    /// Posts the continuation to the context.
    /// </summary>
    public void OnCompleted(Action continuation) =>
        synchronizationContext.Post(static state => ((Action)state!)(), continuation);

    /// <summary>
    /// Ends the await.
    /// </summary>
    public void GetResult()
    {
    }
}
