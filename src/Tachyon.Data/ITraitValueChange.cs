/*
 * Marks trait value changes as a MessagePack union with a JSON converter, using the same key for
 * each payload type as ITraitValue, so each change kind shares its number with the matching value
 * kind.
 */
using MessagePack;
using System.Text.Json.Serialization;

namespace Tachyon.Data;

[JsonConverter(typeof(TraitValueChangeJsonConverter))]
[Union(0, typeof(StringTraitValueChange))]
[Union(1, typeof(LongTraitValueChange))]
[Union(2, typeof(DoubleTraitValueChange))]
[Union(3, typeof(DecimalTraitValueChange))]
[Union(4, typeof(DateTimeTraitValueChange))]
[Union(5, typeof(TimeSpanTraitValueChange))]
[Union(6, typeof(DateTimeRangeTraitValueChange))]
[Union(7, typeof(BooleanTraitValueChange))]
[Union(8, typeof(GuidTraitValueChange))]
public interface ITraitValueChange
{
    DataType Type { get; }
}
