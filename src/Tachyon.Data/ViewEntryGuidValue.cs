using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="Guid" />.
/// </summary>
[MessagePackObject]
public class ViewEntryGuidValue : IViewEntryValue
{
    #region Construction

    /// <param name="value"><see cref="Guid" /> view value.</param>
    public ViewEntryGuidValue(Guid value)
    {
        // Type always reports Guid. AsObject returns the boxed Guid.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Guid" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Guid;

    /// <inheritdoc cref="Guid" />
    [Key(1)]
    public Guid Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor.
    /// </summary>
    private Guid value;

    #endregion
}
