/*
 * Holds a stopwatch's delay-elapsed and dismissed flags, which only the class itself can set.
 */
namespace Tachyon.Client.Services;

public sealed class StopwatchPresence
{
    bool isDelayWaived;

    public bool IsDelayElapsed { get; private set; }

    public bool IsDismissed { get; private set; }
}
