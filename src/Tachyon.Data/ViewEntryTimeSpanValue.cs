using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="TimeSpan" />.
/// </summary>
[MessagePackObject]
public class ViewEntryTimeSpanValue : IViewEntryValue
{
    #region Construction

    /// <param name="value"><see cref="TimeSpan" /> view value.</param>
    public ViewEntryTimeSpanValue(TimeSpan value)
    {
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.TimeSpan" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.TimeSpan;

    /// <inheritdoc cref="TimeSpan" />
    [Key(1)]
    public TimeSpan Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    private TimeSpan value;

    #endregion
}
