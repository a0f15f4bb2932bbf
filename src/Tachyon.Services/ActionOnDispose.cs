using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;

namespace Tachyon.Services;

/// <summary>
/// Runs an action when disposed, holding an optional disposable and logger.
/// </summary>
public class ActionOnDispose : SyncDisposable
{
    private IDisposable? disposable;
    private ILogger? logger;
    private Action? action;

    /// <summary>
    /// Runs the action, then disposes the disposable, when this is disposed; a failure of the
    /// action is logged when there is a logger.
    /// </summary>
    public ActionOnDispose(Action action, IDisposable? disposable = null, ILogger? logger = null)
    {
        this.action = action;
        this.disposable = disposable;
        this.logger = logger;
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                Interlocked.Exchange(ref action, null)?.Invoke();
            }
            catch (Exception ex) when (logger is not null)
            {
                logger.LogError(ex, "The action on disposal failed");
            }
            Interlocked.Exchange(ref disposable, null)?.Dispose();
        }
        return true;
    }
}
