namespace Tachyon.Data;

/// <summary>
/// Whether a line or area chart joins its points with straight lines, with smooth
/// curves, or as a step.
/// </summary>
public enum ChartSmoothing
{
    /// <summary>
    /// Zero, so straight lines are the default.
    /// </summary>
    None,
    Smooth,
    Step,
}
