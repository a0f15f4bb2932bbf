// Stands in for the Epiforge.Extensions library, which no registry here serves: written from the
// project's call sites, with only the members the project calls.
namespace Epiforge.Extensions.Components;

/// <summary>
/// Provides data for the disposal events.
/// </summary>
/// <param name="isFinalizer">Whether the disposal comes from the finalizer.</param>
public class DisposalNotificationEventArgs(bool isFinalizer) : EventArgs
{
    /// <summary>
    /// Gets whether the disposal comes from the finalizer rather than from an explicit call.
    /// </summary>
    public bool IsFinalizer { get; } = isFinalizer;
}

/// <summary>
/// An object that tells whether it has been disposed.
/// </summary>
public interface IDisposalStatus
{
    /// <summary>
    /// Gets whether disposal has completed.
    /// </summary>
    bool IsDisposed { get; }
}

/// <summary>
/// An object that raises an event once it has been disposed.
/// </summary>
public interface INotifyDisposed
{
    /// <summary>
    /// Occurs once disposal has completed.
    /// </summary>
    event EventHandler<DisposalNotificationEventArgs>? Disposed;
}

/// <summary>
/// An object that raises an event when its disposal begins.
/// </summary>
public interface INotifyDisposing
{
    /// <summary>
    /// Occurs when disposal begins.
    /// </summary>
    event EventHandler<DisposalNotificationEventArgs>? Disposing;
}

/// <summary>
/// An object that raises an event when it declines a disposal.
/// </summary>
public interface INotifyDisposalOverridden
{
    /// <summary>
    /// Occurs when the object's disposal logic declined to dispose it.
    /// </summary>
    event EventHandler<DisposalNotificationEventArgs>? DisposalOverridden;
}

/// <summary>
/// A synchronously disposable object that tells of its disposal.
/// </summary>
public interface ISyncDisposable : IDisposable, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing
{
}

/// <summary>
/// The disposal state and events shared by <see cref="SyncDisposable"/> and <see cref="AsyncDisposable"/>.
/// </summary>
public abstract class DisposableObject : PropertyChangeNotifier, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing
{
    const int notStarted = 0, started = 1, completed = 2;
    int disposalState;

    /// <summary>
    /// Gets whether disposal has completed.
    /// </summary>
    public bool IsDisposed => Volatile.Read(ref disposalState) == completed;

    /// <summary>
    /// Occurs when the disposal logic declined to dispose the object.
    /// </summary>
    public event EventHandler<DisposalNotificationEventArgs>? DisposalOverridden;

    /// <summary>
    /// Occurs once disposal has completed.
    /// </summary>
    public event EventHandler<DisposalNotificationEventArgs>? Disposed;

    /// <summary>
    /// Occurs when disposal begins.
    /// </summary>
    public event EventHandler<DisposalNotificationEventArgs>? Disposing;

    /// <summary>
    /// Marks disposal as started and raises <see cref="Disposing"/>; returns <see langword="false"/>
    /// when disposal had already started, on this thread or another.
    /// </summary>
    private protected bool BeginDisposal(DisposalNotificationEventArgs e)
    {
        if (Interlocked.CompareExchange(ref disposalState, started, notStarted) != notStarted)
            return false;
        Disposing?.Invoke(this, e);
        return true;
    }

    /// <summary>
    /// Completes a disposal begun by <see cref="BeginDisposal"/>: when the disposal logic declined
    /// (<paramref name="disposed"/> is <see langword="false"/>), the object stays usable and
    /// <see cref="DisposalOverridden"/> is raised; otherwise it is disposed and <see cref="Disposed"/> is raised.
    /// </summary>
    private protected void EndDisposal(bool disposed, DisposalNotificationEventArgs e)
    {
        Volatile.Write(ref disposalState, disposed ? completed : notStarted);
        if (disposed)
        {
            GC.SuppressFinalize(this);
            Disposed?.Invoke(this, e);
        }
        else
            DisposalOverridden?.Invoke(this, e);
    }

    /// <summary>
    /// Throws <see cref="ObjectDisposedException"/> once disposal has completed.
    /// </summary>
    protected void ThrowIfDisposed() =>
        ObjectDisposedException.ThrowIf(IsDisposed, this);

    /// <summary>
    /// Throws <see cref="ObjectDisposedException"/> once disposal has begun, even before it has completed.
    /// </summary>
    protected void ThrowIfDisposalStartedOrCompleted() =>
        ObjectDisposedException.ThrowIf(Volatile.Read(ref disposalState) != notStarted, this);
}

/// <summary>
/// A base for objects disposed synchronously.
/// </summary>
public abstract class SyncDisposable : DisposableObject, ISyncDisposable
{
    /// <summary>
    /// Disposes the object from the finalizer when it was never disposed explicitly.
    /// </summary>
    ~SyncDisposable() => RunDisposal(isFinalizer: true);

    /// <summary>
    /// Disposes the object: raises <see cref="DisposableObject.Disposing"/>, runs
    /// <see cref="Dispose(bool)"/>, then raises <see cref="DisposableObject.Disposed"/>, or
    /// <see cref="DisposableObject.DisposalOverridden"/> when that declined. Later calls do nothing.
    /// </summary>
    public void Dispose() => RunDisposal(isFinalizer: false);

    void RunDisposal(bool isFinalizer)
    {
        var e = new DisposalNotificationEventArgs(isFinalizer);
        if (BeginDisposal(e))
            EndDisposal(Dispose(!isFinalizer), e);
    }

    /// <summary>
    /// Releases the object's resources.
    /// </summary>
    /// <param name="disposing"><see langword="false"/> when called from the finalizer, when only unmanaged resources may be touched.</param>
    /// <returns><see langword="true"/> when the object was disposed; <see langword="false"/> to decline the disposal.</returns>
    protected virtual bool Dispose(bool disposing) => true;
}

/// <summary>
/// A base for objects disposed asynchronously.
/// </summary>
public abstract class AsyncDisposable : DisposableObject, IAsyncDisposable
{
    /// <summary>
    /// Disposes the object: raises <see cref="DisposableObject.Disposing"/>, runs
    /// <see cref="DisposeAsync(bool)"/>, then raises <see cref="DisposableObject.Disposed"/>, or
    /// <see cref="DisposableObject.DisposalOverridden"/> when that declined. Later calls do nothing.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        var e = new DisposalNotificationEventArgs(false);
        if (BeginDisposal(e))
            EndDisposal(await DisposeAsync(true).ConfigureAwait(false), e);
    }

    /// <summary>
    /// Releases the object's resources.
    /// </summary>
    /// <param name="disposing">Always <see langword="true"/>: an asynchronous disposal is never run by a finalizer.</param>
    /// <returns><see langword="true"/> when the object was disposed; <see langword="false"/> to decline the disposal.</returns>
    protected virtual ValueTask<bool> DisposeAsync(bool disposing) => ValueTask.FromResult(true);
}
