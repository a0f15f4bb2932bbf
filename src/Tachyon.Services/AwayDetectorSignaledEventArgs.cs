using Tachyon.Data;

namespace Tachyon.Services;

/// <summary>
/// The signal that an away period began or ended.
/// </summary>
public class AwayDetectorSignaledEventArgs : EventArgs
{
    /// <summary>
    /// When the signal arrived.
    /// </summary>
    public required DateTimeOffset At { get; init; }

    /// <summary>
    /// <see langword="true"/> if an away period begins, <see langword="false"/> if it ends.
    /// </summary>
    public required bool IsBeginning { get; init; }

    /// <summary>
    /// Why the person is away.
    /// </summary>
    public required AwayReason Reason { get; init; }
}
