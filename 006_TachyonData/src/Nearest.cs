namespace Tachyon.Data;

internal static class Nearest
{
    /// <summary>
    /// Bounds for how many entries a listing shows in full and how many nearest ones it shows.
    /// </summary>
    private const int listedWhole = 20;
    private const int listedNearest = 5;
}
