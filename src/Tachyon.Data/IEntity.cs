namespace Tachyon.Data;

public interface IEntity
{
    /// <summary>
    /// The id of the represented entity.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Keyed by trait id; holds only the traits that have a value on this entity.
    /// </summary>
    public IReadOnlyDictionary<Guid, ITraitValue> TraitValues { get; }
}
