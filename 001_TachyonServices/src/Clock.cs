using Epiforge.Extensions.Components;
namespace Tachyon.Services;

using System;
using System.ComponentModel;
using System.Threading;

/// <summary>
/// Provides a clock that returns the current time in the specified time zone.
/// </summary>
public class Clock : SyncDisposable, IClock
{

    /// <summary>
    /// The event argument objects are shared across all clocks to avoid allocating one on every
    /// tick.
    /// </summary>
    static readonly PropertyChangedEventArgs nowChanged = new(nameof(Now));
    static readonly PropertyChangingEventArgs nowChanging = new(nameof(Now));
    static readonly PropertyChangedEventArgs utcNowChanged = new(nameof(UtcNow));
    static readonly PropertyChangingEventArgs utcNowChanging = new(nameof(UtcNow));

    /// <summary>
    /// Releases resources held by the clock.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        // The token source is disposed only on explicit disposal, not from a finalizer.
        if (disposing)
            cts.Dispose();
        return true;
    }

    readonly CancellationTokenSource cts = new();

    /// <summary>
    /// Gets the current time.
    /// </summary>
    public DateTimeOffset Now
    {
        get => now;

        private set
        {
            // Setting the same time raises no events, so listeners see a change only when the
            // value actually moves.
            if (value == now)
                return;
            // Changing is raised before the field is written and Changed after, so handlers of the
            // first still see the old time.
            OnPropertyChanging(nowChanging);
            now = value;
            OnPropertyChanged(nowChanged);
        }
    }

    DateTimeOffset now;

    /// <summary>
    /// Gets the current time expressed in UTC.
    /// </summary>
    public DateTimeOffset UtcNow
    {
        get => utcNow;
        private set
        {
            if (value == utcNow)
                return;
            OnPropertyChanging(utcNowChanging);
            utcNow = value;
            OnPropertyChanged(utcNowChanged);
        }
    }

    DateTimeOffset utcNow;

    /// <summary>
    /// Gets the time zone used to compute the current time.
    /// </summary>
    public TimeZoneInfo TimeZone { get; }
}
