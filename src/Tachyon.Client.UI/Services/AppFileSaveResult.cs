/*
 * Holds a save's outcome: successful unless set otherwise, with a cancelled flag and optional
 * exception.
 */
using System;

namespace Tachyon.Client.Services;

public sealed record AppFileSaveResult
{
    public bool IsSuccessful { get; init; } = true;

    public bool IsCancelled { get; init; } = false;

    public Exception? Exception { get; init; }
}
