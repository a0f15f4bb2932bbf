using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// The Trait of which this Entity is a member.
/// </summary>
[MessagePackObject]
public partial class TraitTraitSubject
	: ITraitSubject, IEquatable<ITraitSubject>, IEquatable<TraitTraitSubject>
{
	/// <summary>
	/// The type of the ITraitSubjectType.
	/// </summary>
	[Key(0)]
	public TraitSubjectType Type => TraitSubjectType.Trait;

	/// <summary>
	/// The unique identifier of the Trait.
	/// </summary>
	[Key(1)]
	public Guid TraitId { get; }
}
