/*
 * Whether a timeframe bar is laid out horizontally or vertically.
 */
namespace Tachyon.Client.Components.Controls;

public enum TimeframeBarOrientation
{
    Horizontal,
    Vertical
}
