namespace Tachyon.Client.Services;

/// <summary>
/// Readonly; Width and Height can only be set in an initializer.
/// </summary>
public readonly struct ViewportSize : IEquatable<ViewportSize>
{
    public double Width { get; init; }

    public double Height { get; init; }
}
