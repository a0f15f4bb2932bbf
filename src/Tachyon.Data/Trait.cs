using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// An Item in a DynamoDbLib.
/// </summary>
[MessagePackObject]
public class Trait : IEntity
{
	public Trait(Guid id, ITraitSubject subject, DataType dataType, IReadOnlyDictionary<Guid, ITraitValue> traitValues)
	{
		Id = id;
		Subject = subject;
		DataType = dataType;
		TraitValues = traitValues;
	}

	/// <summary>
	/// The unique identifier.
	/// </summary>
	[Key(0)]
	public Guid Id { get; }

	/// <summary>
	/// The trait subject type to which the values of this <see cref="Trait" /> apply.
	/// </summary>
	[Key(1)]
	public ITraitSubject Subject { get; }

	/// <summary>
	/// The data types of the values.
	/// </summary>
	[Key(2)]
	public DataType DataType { get; }

	/// <summary>
	/// The values of this <see cref="Trait" />.
	/// </summary>
	[Key(3)]
	public IReadOnlyDictionary<Guid, ITraitValue> TraitValues { get; }
}
