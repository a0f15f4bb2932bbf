/*
 * Attaches to a client session with a create-and-start-timing callback, and shows and raises
 * alerts.
 */
using Tachyon.Services;

namespace Tachyon.Client.Services;

public interface IStopwatch
{
    event EventHandler<ClientAlert>? AlertInvoked;

    void Attach(IClientSession clientSession, Func<StopwatchWorkItemCreation, Task> createWorkItemAndStartTimingAsync);

    void Detach();

    void ShowAlert(ClientAlert alert);
}
