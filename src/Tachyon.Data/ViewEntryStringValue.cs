using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="string" />.
/// </summary>
[MessagePackObject]
public class ViewEntryStringValue : IViewEntryValue
{
    #region Construction

    /// <param name="value">String view value.</param>
    public ViewEntryStringValue(string value)
    {
        // The string is stored without a null check. Type always reports String.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.String" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.String;

    /// <inheritdoc cref="String" />
    [Key(1)]
    public string Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor.
    /// </summary>
    private string value;

    #endregion
}
