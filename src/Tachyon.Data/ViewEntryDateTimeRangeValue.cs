using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="DateTimeOffsetRange" />.
/// </summary>
[MessagePackObject]
public class ViewEntryDateTimeRangeValue : IViewEntryValue
{
    #region Construction

    /// <param name="value">Date-time range view value.</param>
    public ViewEntryDateTimeRangeValue(DateTimeOffsetRange value)
    {
        // Type always reports DateTimeRange. AsObject boxes the range value and does not break it
        // into its start and end.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.DateTimeRange" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.DateTimeRange;

    /// <inheritdoc cref="DateTimeOffsetRange" />
    [Key(1)]
    public DateTimeOffsetRange Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field holds the whole range. It is only set in the constructor.
    /// </summary>
    private DateTimeOffsetRange value;

    #endregion
}
