using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// An Item of TimeSpan data contained in a <see cref="TimeSlice" />.
/// </summary>
[MessagePackObject]
public class TimeSpanTraitValue : ITraitValue
{
	public TimeSpanTraitValue(TimeSpan value)
	{
		Value = value;
	}

	/// <summary>
	/// The <see cref="DataType" />.
	/// </summary>
	[Key(0)]
	public DataType Type => DataType.TimeSpan;

	/// <summary>
	/// The value itself.
	/// </summary>
	[Key(1)]
	public TimeSpan Value { get; }
}
