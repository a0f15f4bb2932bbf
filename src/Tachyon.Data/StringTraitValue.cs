using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// An Item of String data contained in a <see cref="TimeSlice" />.
/// </summary>
[MessagePackObject]
public class StringTraitValue : ITraitValue
{
	/// <summary>
	/// Type is stored, so the value says whether it is single-line or multi-line text.
	/// </summary>
	public StringTraitValue(DataType type, string value)
	{
		Type = type;
		Value = value;
	}

	/// <summary>
	/// The <see cref="DataType" />.
	/// </summary>
	[Key(0)]
	public DataType Type { get; }

	/// <summary>
	/// The value itself.
	/// </summary>
	[Key(1)]
	public string Value { get; }
}
