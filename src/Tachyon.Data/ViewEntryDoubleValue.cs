using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="double" />.
/// </summary>
[MessagePackObject]
public class ViewEntryDoubleValue : IViewEntryValue
{
    #region Construction

    /// <param name="value">Numeric view value.</param>
    public ViewEntryDoubleValue(double value)
    {
        // A double is an approximate floating value and may be NaN or infinity. Type always
        // reports Double.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Double" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Double;

    /// <inheritdoc cref="double" />
    [Key(1)]
    public double Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor.
    /// </summary>
    private double value;

    #endregion
}
