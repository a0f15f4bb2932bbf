using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="bool" />.
/// </summary>
[MessagePackObject]
public class ViewEntryBooleanValue : IViewEntryValue
{
    #region Construction

    /// <param name="value">Boolean view value.</param>
    public ViewEntryBooleanValue(bool value)
    {
        // The Type discriminator at key 0 is computed, not stored. It always serializes as
        // Boolean, so a reader can pick the concrete type.
        this.value = value;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Boolean" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Boolean;

    /// <inheritdoc cref="bool" />
    [Key(1)]
    public bool Value => value;

    /// <inheritdoc cref="IViewEntryValue.AsObject" />
    [IgnoreMember]
    public object? AsObject => Value;

    #endregion

    #region Fields

    /// <summary>
    /// This field has no readonly, unlike the fields in the definition types. The value is still
    /// only exposed through the getter.
    /// </summary>
    private bool value;

    #endregion
}
