using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// One use of a list value, a status or a timing formula across a
/// database's definitions, with its place in words: a definition's name,
/// and a pattern's name plus the part within it. The id of the entity
/// referred to strings the referrer path; in a query result the id goes
/// on each row instead (all referrers of one entity are the same kind and
/// therefore the same in every row). They are per-direction views over
/// the one edge set, not different data.
/// </summary>
[MessagePackObject]
public sealed record PresetReference
{
    /// <summary>
    /// Kind of entity referred to: a list value, a status or a timing formula.
    /// </summary>
    [Key(0)]
    public BuiltInType EntityType { get; init; }

    [Key(1)]
    public Guid EntityId { get; init; }

    /// <summary>
    /// Tells a standalone definition from a pattern, which decides whether the part fields are set.
    /// </summary>
    [Key(2)]
    public PresetReferrerKind ReferrerKind { get; init; }

    [Key(3)]
    public Guid ReferrerId { get; init; }

    /// <summary>
    /// The referrer's name in words, so a reader needs no lookup to show it.
    /// </summary>
    [Key(4)]
    public string ReferrerName { get; init; }

    /// <summary>Null for a standalone definition.</summary>
    [Key(5)]
    public Guid? ReferrerPartId { get; init; }

    /// <summary>Null for a standalone definition.</summary>
    [Key(6)]
    public string? ReferrerPartName { get; init; }
}
