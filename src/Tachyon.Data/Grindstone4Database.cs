/*
 * Holds a whole Grindstone4 data set as one MessagePack record of lists, namely attributes,
 * values, enumeration values, interests, items, people, periods and views, plus a Guid list and
 * one person Id. Every member is required, so an object initializer must set all ten.
 */
using MessagePack;

namespace Tachyon.Data;

[MessagePackObject]
public sealed record Grindstone4Database
{
    [Key(0)]
    public required IReadOnlyList<Grindstone4Attribute> Attributes { get; init; }

    /// <summary>
    /// Each value points to its attribute and item by Id rather than nesting, so resolving one goes
    /// through the Attributes and Items lists.
    /// </summary>
    [Key(1)]
    public required IReadOnlyList<Grindstone4AttributeValue> AttributeValues { get; init; }

    [Key(2)]
    public required IReadOnlyList<Grindstone4EnumerationValue> EnumerationValues { get; init; }

    [Key(3)]
    public required IReadOnlyList<Grindstone4Interest> Interests { get; init; }

    [Key(4)]
    public required IReadOnlyList<Grindstone4Item> Items { get; init; }

    [Key(5)]
    public required IReadOnlyList<Grindstone4Person> People { get; init; }

    [Key(6)]
    public required IReadOnlyList<Grindstone4Period> Periods { get; init; }

    [Key(7)]
    public required IReadOnlyList<Guid> PeriodsTiming { get; init; }

    [Key(8)]
    public required Guid PersonId { get; init; }

    [Key(9)]
    public required IReadOnlyList<Grindstone4View> Views { get; init; }
}
