namespace Tachyon.Data;

/// <summary>
/// Trait scopes compare by trait id alone, so separate instances for the same trait count as equal.
/// </summary>
public partial class TraitEntityScope
{
	public TraitEntityScope(Guid traitId) => TraitId = traitId;

	/// <summary>
	/// Any other scope kind is unequal.
	/// </summary>
	public bool Equals(IEntityScope? other) => other is TraitEntityScope scope && Equals(scope);

	public bool Equals(TraitEntityScope? other) => other is not null && TraitId == other.TraitId;

	public override bool Equals(object? obj) => obj is TraitEntityScope scope && Equals(scope);

	public override int GetHashCode() => HashCode.Combine(Type, TraitId);
}
