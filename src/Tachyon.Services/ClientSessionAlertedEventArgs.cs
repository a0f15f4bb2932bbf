namespace Tachyon.Services;

using System;
using Tachyon.Data;

/// <summary>
/// Defines the event data for the <see cref="IClientSession.Alerted"/> event.
/// </summary>
public class ClientSessionAlertedEventArgs : EventArgs
{

    /// <summary>
    /// Gets the target entity's identifier, when the alert targeted an entity status value.
    /// </summary>
    public Guid? EntityId { get; init; }

    /// <summary>
    /// Gets the name of the alerted status value, trait, or view action.
    /// </summary>
    public required string Name { get; init; }

    /// <summary>
    /// Gets when the alert was raised.
    /// </summary>
    public required DateTimeOffset Raised { get; init; }

    /// <summary>
    /// Gets the alert source.
    /// </summary>
    public required ClientSessionAlertSource Source { get; init; }

    /// <summary>
    /// Gets the target status, when <see cref="ClientSessionAlertedEventArgs.Source"/> is <see cref="ClientSessionAlertSource.StatusValue"/>.
    /// </summary>
    public Guid? StatusId { get; init; }

    /// <summary>
    /// Gets the alerted value.
    /// </summary>
    public required IViewEntryValue Value { get; init; }

    /// <summary>
    /// Gets the target view, when <see cref="ClientSessionAlertedEventArgs.Source"/> is <see cref="ClientSessionAlertSource.ViewAction"/>.
    /// </summary>
    public Guid? ViewId { get; init; }

}
