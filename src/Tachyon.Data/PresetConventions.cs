namespace Tachyon.Data;

/// <summary>
/// Convention properties over the preset's traits, each naming a trait.
/// A property left unset falls back to the built-in rule; the whole
/// record optional, an absent one meaning the built-in conventions
/// throughout.
/// </summary>
public sealed record PresetConventions
{
    /// <summary>
    /// Each id names a trait; null means the built-in rule for that convention applies.
    /// </summary>
    public Guid? PersonNameTraitId { get; init; }

    public Guid? TraitFieldDisplayOrderTraitId { get; init; }

    public Guid? TraitFieldNameTraitId { get; init; }

    public Guid? TraitSelectionNameTraitId { get; init; }

    /// <summary>
    /// Unset here falls back to the built-in work item naming rule.
    /// </summary>
    public Guid? WorkItemNameTraitId { get; init; }
}
