using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// A person; whether they are away and what they are timing are set later, by
/// <see cref="UpdatePersonAway" /> and <see cref="UpdatePersonTimingTimeSlice" />.
/// </summary>
[MessagePackObject]
public class Person(
    Guid id,
    IReadOnlyDictionary<Guid, ITraitValue> traitValues
) : IEntity
{
    [Key(0)] public Guid Id => id;
    [Key(1)] public IReadOnlyDictionary<Guid, ITraitValue> TraitValues => traitValues;
}
