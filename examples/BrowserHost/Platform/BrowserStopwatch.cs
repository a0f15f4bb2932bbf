using Tachyon.Client.Services;
using Tachyon.Services;

namespace Tachyon.BrowserHost.Platform;

/// <summary>
/// A browser has no menu bar, so there is no stopwatch beside the tab: its alerts are shown as alerts.
/// </summary>
sealed class BrowserStopwatch(IAlertNotifier alertNotifier) : IStopwatch
{
    public event EventHandler<ClientAlert>? AlertInvoked { add { } remove { } }

    public void Attach(IClientSession clientSession, Func<StopwatchWorkItemCreation, Task> createWorkItemAndStartTimingAsync)
    {
    }

    public void Detach()
    {
    }

    public void ShowAlert(ClientAlert alert) => alertNotifier.Show(alert);
}
