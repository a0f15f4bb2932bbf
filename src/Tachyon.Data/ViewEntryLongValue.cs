using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="long" />.
/// </summary>
[MessagePackObject]
public class ViewEntryLongValue : IViewEntryValue
{
    #region Construction

    /// <param name="value">Numeric view value.</param>
    public ViewEntryLongValue(long value)
    {
        // Type always reports Long. AsObject returns the boxed long, not an int.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Long" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Long;

    /// <inheritdoc cref="Int64" />
    [Key(1)]
    public long Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor.
    /// </summary>
    private long value;

    #endregion
}
