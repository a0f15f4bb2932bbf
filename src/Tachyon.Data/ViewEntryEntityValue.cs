using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="IEntity" />.
/// </summary>
[MessagePackObject]
public class ViewEntryEntityValue : IViewEntryValue
{
    #region Construction

    /// <param name="id">Identifier of <see cref="IEntity" />.</param>
    /// <param name="label">
    /// String rendering <see cref="IEntity" />'s relevant information (e.g., person's name, time-slice's date
    /// range, etc.).
    /// </param>
    public ViewEntryEntityValue(Guid id, string label)
    {
        // Only the id and a ready-made label are stored, not the entity itself. The label can
        // drift from the entity after the entity changes.
        this.id = id;
        this.label = label;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Entity" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Entity;

    /// <inheritdoc cref="IEntity.Id" />
    [Key(1)]
    public Guid Id => id;

    /// <summary>
    /// String rendering <see cref="IEntity" />'s relevant information (e.g., person's name, time-slice's date
    /// range, etc.).
    /// </summary>
    [Key(2)]
    public string Label => label;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => (Id, Label);

    #endregion

    #region Fields

    private Guid id;
    private string label;

    #endregion
}
