using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// An Item describing changes to a <see cref="StringTraitValue" /> value.
/// </summary>
[MessagePackObject]
public class StringTraitValueChange : ITraitValueChange
{
	public StringTraitValueChange(DataType type, string? fromValue, string? toValue)
	{
		Type = type;
		FromValue = fromValue;
		ToValue = toValue;
	}

	/// <summary>
	/// The original value; or <see langword="null" /> if the value was null.
	/// </summary>
	[Key(1)]
	public string? FromValue { get; }

	/// <summary>
	/// The new value; or <see langword="null" /> to set the value to null.
	/// </summary>
	[Key(2)]
	public string? ToValue { get; }

	/// <summary>
	/// The <see cref="DataType" />.
	/// </summary>
	[Key(0)]
	public DataType Type { get; }
}
