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
    /// Starts the clock at the provider's current time, moving it on every second until disposed.
    /// </summary>
    public Clock(ClockOptions options, TimeProvider timeProvider)
    {
        this.timeProvider = timeProvider;
        localOffset = options.LocalOffset;
        TimeZone = options.TimeZone ?? (options.LocalOffset is { } offset ? TimeZoneInfo.CreateCustomTimeZone(offset.ToString(), offset, offset.ToString(), offset.ToString()) : timeProvider.LocalTimeZone);
        Tick();
        _ = TickEverySecondAsync();
    }

    readonly TimeSpan? localOffset;
    readonly TimeProvider timeProvider;

    /// <summary>
    /// Reads the provider's time; Now is it in the time zone, or at the local offset when one is set.
    /// </summary>
    void Tick()
    {
        var utcNow = timeProvider.GetUtcNow();
        UtcNow = utcNow;
        Now = localOffset is { } offset ? utcNow.ToOffset(offset) : TimeZoneInfo.ConvertTime(utcNow, TimeZone);
    }

    async Task TickEverySecondAsync()
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(1), timeProvider);
        try
        {
            while (await timer.WaitForNextTickAsync(cts.Token).ConfigureAwait(false))
                Tick();
        }
        catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException)
        {
        }
    }

    /// <summary>
    /// Releases resources held by the clock.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        // The token source is disposed only on explicit disposal, not from a finalizer.
        if (disposing)
        {
            cts.Cancel();
            cts.Dispose();
        }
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
