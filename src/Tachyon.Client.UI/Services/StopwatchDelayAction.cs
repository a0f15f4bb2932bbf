/*
 * Action tied to a stopwatch delay: none, start or stop.
 */
namespace Tachyon.Client.Services;

public enum StopwatchDelayAction
{
    None,
    Start,
    Stop
}
