using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A <see cref="IViewDomain" /> for all Entities of an <see cref="ITraitSubject" />.
/// </summary>
[MessagePackObject]
public class TraitSubjectViewDomain : IViewDomain
{
	public TraitSubjectViewDomain(ITraitSubject traitSubject)
	{
		TraitSubject = traitSubject;
	}

	/// <summary>
	/// The type of the IViewDomain.
	/// </summary>
	[Key(0)]
	public ViewDomainType Type => ViewDomainType.TraitSubject;

	/// <summary>
	/// The <see cref="ITraitSubject" />.
	/// </summary>
	[Key(1)]
	public ITraitSubject TraitSubject { get; }
}
