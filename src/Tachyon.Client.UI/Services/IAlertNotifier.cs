/*
 * Contract to show client alerts, returning a bool, with an Invoked event.
 */
using Tachyon.Services;

namespace Tachyon.Client.Services;

public interface IAlertNotifier
{
    event EventHandler<ClientAlert>? Invoked;

    bool Show(ClientAlert alert);
}
