using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="DateTimeOffset" />.
/// </summary>
[MessagePackObject]
public class ViewEntryDateTimeValue : IViewEntryValue
{
    #region Construction

    /// <param name="value">Date/time view value.</param>
    public ViewEntryDateTimeValue(DateTimeOffset value)
    {
        // The value keeps its offset. Type always reports DateTime, and AsObject returns the boxed
        // DateTimeOffset.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.DateTime" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.DateTime;

    /// <inheritdoc cref="DateTimeOffset" />
    [Key(1)]
    public DateTimeOffset Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor.
    /// </summary>
    private DateTimeOffset value;

    #endregion
}
