namespace Tachyon.Services;

using System;

/// <summary>
/// Defines the event data for the <see cref="IClientSession.Faulted"/> event.
/// </summary>
public class ClientSessionFaultedEventArgs : EventArgs
{

    /// <summary>
    /// Gets a description describing what the session was doing when it faulted.
    /// </summary>
    public required string Description { get; init; }

    /// <summary>
    /// Gets the exception that caused the session to fault.
    /// </summary>
    public required Exception Exception { get; init; }

}
