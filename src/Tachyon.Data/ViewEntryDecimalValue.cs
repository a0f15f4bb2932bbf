using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="decimal" />.
/// </summary>
[MessagePackObject]
public class ViewEntryDecimalValue : IViewEntryValue
{
    #region Construction

    /// <param name="value">Numeric view value.</param>
    public ViewEntryDecimalValue(decimal value)
    {
        // A decimal keeps an exact base-10 value, unlike the double entry type. Type always
        // reports Decimal.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Decimal" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Decimal;

    /// <inheritdoc cref="decimal" />
    [Key(1)]
    public decimal Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor.
    /// </summary>
    private decimal value;

    #endregion
}
