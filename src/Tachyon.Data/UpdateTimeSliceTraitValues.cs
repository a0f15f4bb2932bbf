using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Record changes to a time-slice's trait values.
/// </summary>
[MessagePackObject]
public class UpdateTimeSliceTraitValues : IDynamoChangeSet
{
    /// <param name="timeSliceId">Time-slice ID to be updated.</param>
    /// <param name="traitValueChanges">Trait values to change.</param>
    public UpdateTimeSliceTraitValues(
        Guid timeSliceId,
        IReadOnlyDictionary<Guid, ITraitValueChange> traitValueChanges)
    {
        // Keyed by trait id, one change per trait. The dictionary is stored without a copy, so
        // later changes by the caller show through, and an empty one changes nothing.
        TimeSliceId = timeSliceId;
        TraitValueChanges = traitValueChanges;
    }

    /// <summary>
    /// <see cref="DynamoChangeSetType.UpdateTimeSliceTraitValues"/>.
    /// </summary>
    [Key(0)]
    public DynamoChangeSetType Type => DynamoChangeSetType.UpdateTimeSliceTraitValues;

    /// <summary>
    /// Time-slice to be changed.
    /// </summary>
    [Key(1)]
    public Guid TimeSliceId { get; }

    /// <summary>
    /// Input time-slice trait values.
    /// </summary>
    [Key(2)]
    public IReadOnlyDictionary<Guid, ITraitValueChange> TraitValueChanges { get; }
}
