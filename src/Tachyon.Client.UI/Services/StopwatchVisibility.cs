/*
 * When the stopwatch shows: never, in the background, or always.
 */
namespace Tachyon.Client.Services;

public enum StopwatchVisibility
{
    Never,
    InBackground,
    Always
}
