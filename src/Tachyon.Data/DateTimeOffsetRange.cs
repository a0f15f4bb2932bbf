/*
 * Pairs a start and an end offset into one value that compares, formats and parses as a unit, and
 * serializes through MessagePack, its JSON converter or ISerializable. The text form is both ends
 * joined by '/', which TryParse splits back apart. Start and End are kept as given, so if End
 * precedes Start, Length is negative.
 */
using MessagePack;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[MessagePackObject]
[JsonConverter(typeof(DateTimeOffsetRangeJsonConverter))]
public readonly struct DateTimeOffsetRange(
    DateTimeOffset start,
    DateTimeOffset end
) :
    IComparable,
    IComparable<DateTimeOffsetRange>,
    IDeserializationCallback,
    IEquatable<DateTimeOffsetRange>,
    IParsable<DateTimeOffsetRange>,
    IFormattable,
    ISerializable
{
    /// <summary>
    /// Reads the Start and End entries that GetObjectData writes; the entry names in both places
    /// must stay in step.
    /// </summary>
    private DateTimeOffsetRange(SerializationInfo info, StreamingContext context)
        : this(
            (DateTimeOffset)info.GetValue(nameof(Start), typeof(DateTimeOffset))!,
            (DateTimeOffset)info.GetValue(nameof(End), typeof(DateTimeOffset))!)
    {
    }

    [Key(0)] public DateTimeOffset Start => start;
    [Key(1)] public DateTimeOffset End => end;

    [IgnoreMember]
    [JsonIgnore]
    public TimeSpan Length => End - Start;

    /// <summary>
    /// Orders by Start and uses End only as a tiebreak: 01:00/03:00 sorts before 01:00/04:00, which
    /// sorts before 02:00/02:30.
    /// </summary>
    public int CompareTo(DateTimeOffsetRange other)
    {
        var result = Start.CompareTo(other.Start);
        return result != 0 ? result : End.CompareTo(other.End);
    }

    /// <summary>
    /// Null sorts before any range; any non-range object throws ArgumentException.
    /// </summary>
    int IComparable.CompareTo(object? obj) => obj switch
    {
        null => 1,
        DateTimeOffsetRange other => CompareTo(other),
        _ => throw new ArgumentException($"Object must be of type {nameof(DateTimeOffsetRange)}.", nameof(obj))
    };

    /// <summary>
    /// DateTimeOffset.Equals compares instants, so the same moments written with different offsets
    /// count as equal and hash alike.
    /// </summary>
    public bool Equals(DateTimeOffsetRange other) => Start.Equals(other.Start) && End.Equals(other.End);

    public override bool Equals(object? obj) => obj is DateTimeOffsetRange other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Start, End);

    public static bool operator ==(DateTimeOffsetRange left, DateTimeOffsetRange right) => left.Equals(right);

    public static bool operator !=(DateTimeOffsetRange left, DateTimeOffsetRange right) => !left.Equals(right);

    public override string ToString() => ToString(null, null);

    /// <summary>
    /// With no format, both ends use the round-trip "O" pattern, whose text contains no '/' and so
    /// parses back.
    /// </summary>
    public string ToString(string? format, IFormatProvider? formatProvider) =>
        $"{Start.ToString(format ?? "O", formatProvider)}/{End.ToString(format ?? "O", formatProvider)}";

    public static DateTimeOffsetRange Parse(string s, IFormatProvider? provider) =>
        TryParse(s, provider, out var result)
            ? result
            : throw new FormatException($"'{s}' is not a valid date range.");

    public static bool TryParse([NotNullWhen(true)] string? s, IFormatProvider? provider, out DateTimeOffsetRange result)
    {
        result = default;
        if (s is null)
        {
            return false;
        }

        // Splits at the first '/', so a start part that itself contains '/' is cut in the wrong
        // place.
        var separatorIndex = s.IndexOf('/');
        if (separatorIndex < 0)
        {
            return false;
        }

        // Both halves must parse; their order is not checked.
        if (!DateTimeOffset.TryParse(s[..separatorIndex], provider, out var rangeStart) ||
            !DateTimeOffset.TryParse(s[(separatorIndex + 1)..], provider, out var rangeEnd))
        {
            return false;
        }

        result = new DateTimeOffsetRange(rangeStart, rangeEnd);
        return true;
    }

    void IDeserializationCallback.OnDeserialization(object? sender)
    {
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(nameof(Start), Start);
        info.AddValue(nameof(End), End);
    }
}
