using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// One of the values a list trait offers; its own trait values describe it, such as its name.
/// </summary>
[MessagePackObject]
public class ListValue(
    Guid id,
    Guid traitId,
    IReadOnlyDictionary<Guid, ITraitValue> traitValues
) : IEntity
{
    [Key(0)] public Guid Id => id;
    [Key(1)] public Guid TraitId => traitId;
    [Key(2)] public IReadOnlyDictionary<Guid, ITraitValue> TraitValues => traitValues;
}
