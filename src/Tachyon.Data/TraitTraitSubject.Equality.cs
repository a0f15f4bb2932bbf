namespace Tachyon.Data;

/// <summary>
/// Trait subjects compare by trait id alone, so separate instances for the same trait count as equal.
/// </summary>
public partial class TraitTraitSubject
{
	public TraitTraitSubject(Guid traitId) => TraitId = traitId;

	/// <summary>
	/// A subject of any other kind is never equal to this one.
	/// </summary>
	public bool Equals(ITraitSubject? other) => other is TraitTraitSubject subject && Equals(subject);

	public bool Equals(TraitTraitSubject? other) => other is not null && TraitId == other.TraitId;

	public override bool Equals(object? obj) => obj is TraitTraitSubject subject && Equals(subject);

	public override int GetHashCode() => HashCode.Combine(Type, TraitId);
}
