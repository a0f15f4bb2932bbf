/*
 * Marks trait values of nine payload types as a MessagePack union with a JSON converter; keys 5
 * and 6 run TimeSpan then DateTimeRange, the reverse of ViewEntryValueType.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(TraitValueJsonConverter))]
[Union(0, typeof(StringTraitValue))]
[Union(1, typeof(LongTraitValue))]
[Union(2, typeof(DoubleTraitValue))]
[Union(3, typeof(DecimalTraitValue))]
[Union(4, typeof(DateTimeTraitValue))]
[Union(5, typeof(TimeSpanTraitValue))]
[Union(6, typeof(DateTimeRangeTraitValue))]
[Union(7, typeof(BooleanTraitValue))]
[Union(8, typeof(GuidTraitValue))]
public interface ITraitValue
{
    DataType Type { get; }
}
