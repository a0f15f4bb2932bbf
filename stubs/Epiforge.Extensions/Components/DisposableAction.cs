// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
namespace Epiforge.Extensions.Components;

/// <summary>
/// Runs an action the first time it is disposed.
/// </summary>
/// <param name="action">The action.</param>
sealed class DisposableAction(Action action) : IDisposable
{
    Action? action = action;

    public void Dispose() => Interlocked.Exchange(ref action, null)?.Invoke();
}
