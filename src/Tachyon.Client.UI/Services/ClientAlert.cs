/*
 * Immutable record for an alert shown in the client, with its source, text and optional status and
 * view ids.
 */
using Tachyon.Services;

namespace Tachyon.Client.Services;

public sealed record ClientAlert
{
    public ClientSessionAlertSource Source { get; init; }

    public string Title { get; init; } = null!;

    public string Message { get; init; } = null!;

    public Guid? StatusId { get; init; }

    public Guid? ViewId { get; init; }
}
