/*
 * Immutable stopwatch work-item request: a name, empty by default, and an optional view id.
 */
using System.Runtime.CompilerServices;
using Tachyon.Services;

namespace Tachyon.Client.Services;

public sealed record StopwatchWorkItemCreation
{
    public string Name { get; init; } = string.Empty;

    public Guid? ViewId { get; init; }
}
