/*
 * Holds the required gap detector and detected gaps, fixed at initialization.
 */
namespace Tachyon.Services.Folios.Editors;

public class GapFillerOptions
{
    public required IGapDetector GapDetector { get; init; }

    public required IReadOnlyList<DetectedGap> Gaps { get; init; }
}
