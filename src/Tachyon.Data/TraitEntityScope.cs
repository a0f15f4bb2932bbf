using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// An IEntityScope which applies to all members of a Trait.
/// </summary>
[MessagePackObject]
public partial class TraitEntityScope
	: IEntityScope, IEquatable<IEntityScope>, IEquatable<TraitEntityScope>
{
	/// <summary>
	/// The Type of the IEntityScope.
	/// </summary>
	[Key(0)]
	public EntityScopeType Type => EntityScopeType.Trait;

	/// <summary>
	/// The unique identifier of the Trait.
	/// </summary>
	[Key(1)]
	public Guid TraitId { get; }
}
