using IAppLifecycleManager = Tachyon.Client.Services.IAppLifecycleManager;

namespace Tachyon.Client;

/// <summary>
/// An application lifecycle manager interface extension that permits communication between the MAUI UI thread and global platform code.
/// </summary>
public interface IMauiAppLifecycleManager : IAppLifecycleManager
{
    /// <summary>
    /// The main window has been first shown.
    /// </summary>
    /// <param name="window">The window.</param>
    /// <param name="minimized">The window was first shown minimized.</param>
    void WindowFirstShown(Microsoft.Maui.Controls.Window? window, bool minimized);
}
