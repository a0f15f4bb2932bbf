/*
 * Holds a width and height as an immutable value whose Equals, hash and both operators all compare
 * the two doubles.
 */
namespace Tachyon.Client.Services;

/// <summary>
/// Readonly; Width and Height can only be set in an initializer.
/// </summary>
public readonly struct ViewportSize : IEquatable<ViewportSize>
{
    public double Width { get; init; }

    public double Height { get; init; }

    /// <summary>
    /// Uses double ==, so a Width or Height of NaN makes a size unequal even to itself.
    /// </summary>
    public bool Equals(ViewportSize other) => Width == other.Width && Height == other.Height;

    public override bool Equals(object? obj) => obj is ViewportSize other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Width, Height);

    public static bool operator ==(ViewportSize left, ViewportSize right) => left.Equals(right);

    public static bool operator !=(ViewportSize left, ViewportSize right) => !left.Equals(right);
}
