using Epiforge.Extensions.Components;
namespace Tachyon.Services;

using System;
using Tachyon.Services.Dynamo;

/// <summary>
/// Provides a clock that draws on a Dynamo core.
/// </summary>
public class DynamoCoreClock : SyncDisposable, IClock
{

    readonly IClock clock;
    readonly IDynamoCore dynamoCore;
    DateTimeOffset now;
    DateTimeOffset utcNow;

    /// <summary>
    /// Takes the time of the clock as it moves, and again each time the core moves the time slices
    /// being timed, so the time and their ends move together.
    /// </summary>
    public DynamoCoreClock(IClock clock, IDynamoCore dynamoCore)
    {
        this.clock = clock;
        this.dynamoCore = dynamoCore;
        TimeZone = clock.TimeZone;
        now = clock.Now;
        utcNow = clock.UtcNow;
        clock.PropertyChanged += HandleClockPropertyChanged;
        dynamoCore.TimingSlicesTick += HandleTimingSlicesTick;
    }

    void HandleClockPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => TakeTime();

    void HandleTimingSlicesTick(object? sender, DynamoCoreTimeSlicesEventArgs e) => TakeTime();

    void TakeTime()
    {
        UtcNow = clock.UtcNow;
        Now = clock.Now;
    }

    /// <summary>
    /// Releases resources held by the clock.
    /// </summary>
    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            clock.PropertyChanged -= HandleClockPropertyChanged;
            dynamoCore.TimingSlicesTick -= HandleTimingSlicesTick;
        }
        return true;
    }

    /// <summary>
    /// Gets the current time.
    /// </summary>
    public DateTimeOffset Now { get => now; private set => SetBackedProperty(ref now, value); }

    /// <summary>
    /// Gets the current time expressed in UTC.
    /// </summary>
    public DateTimeOffset UtcNow { get => utcNow; private set => SetBackedProperty(ref utcNow, value); }

    /// <summary>
    /// Gets the time zone in which <see cref="DynamoCoreClock.Now"/> is expressed.
    /// </summary>
    public TimeZoneInfo TimeZone { get; }
}
