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

    /// <summary>
    /// Releases resources held by the clock.
    /// </summary>
    protected override bool Dispose(bool disposing) => true;

    /// <summary>
    /// Gets the current time.
    /// </summary>
    public DateTimeOffset Now { get; }

    /// <summary>
    /// Gets the current time expressed in UTC.
    /// </summary>
    public DateTimeOffset UtcNow { get; }

    /// <summary>
    /// Gets the time zone in which <see cref="DynamoCoreClock.Now"/> is expressed.
    /// </summary>
    public TimeZoneInfo TimeZone { get; }
}
