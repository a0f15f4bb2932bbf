namespace Tachyon.Data;

/// <summary>
/// Used to express an error connecting to the datastore, rather than to a
/// HTTP endpoint (e.g. websockets or SignalR connection error).
/// </summary>
public class DataStoreFaultedEventArgs : EventArgs
{
    /// <summary>
    /// The fault raised by the data store connection.
    /// </summary>
    public required Exception Exception { get; init; }
}
