using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// An Item describing changes to a <see cref="TimeSpanTraitValue" /> value.
/// </summary>
[MessagePackObject]
public class TimeSpanTraitValueChange : ITraitValueChange
{
	public TimeSpanTraitValueChange(TimeSpan? fromValue, TimeSpan? toValue)
	{
		FromValue = fromValue;
		ToValue = toValue;
	}

	/// <summary>
	/// The original value; or <see langword="null" /> if the value was null.
	/// </summary>
	[Key(1)]
	public TimeSpan? FromValue { get; }

	/// <summary>
	/// The new value; or <see langword="null" /> to set the value to null.
	/// </summary>
	[Key(2)]
	public TimeSpan? ToValue { get; }

	/// <summary>
	/// The <see cref="DataType" />.
	/// </summary>
	[Key(0)]
	public DataType Type => DataType.TimeSpan;
}
