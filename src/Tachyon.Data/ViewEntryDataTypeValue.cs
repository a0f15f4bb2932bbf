using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="DataType" />.
/// </summary>
[MessagePackObject]
public class ViewEntryDataTypeValue : IViewEntryValue
{
    #region Construction

    /// <param name="value"><see cref="DataType" /> view value.</param>
    public ViewEntryDataTypeValue(DataType value)
    {
        // The value is stored as is. Type always reports DataType so that deserialization can pick
        // this class.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.DataType" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.DataType;

    /// <inheritdoc cref="DataType" />
    [Key(1)]
    public DataType Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor. It is read through Value and AsObject.
    /// </summary>
    private DataType value;

    #endregion
}
