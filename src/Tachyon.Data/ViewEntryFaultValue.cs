using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value with type <see cref="string" />, representing an error.
/// </summary>
[MessagePackObject]
public class ViewEntryFaultValue : IViewEntryValue
{
    #region Construction

    /// <param name="message">Error message.</param>
    public ViewEntryFaultValue(string message)
    {
        // A fault carries only a message. It has no AsObject override here, so there is no payload
        // value beyond the message.
        this.message = message;
    }

    #endregion

    #region Properties

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Fault" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Fault;

    /// <inheritdoc cref="String" />
    [Key(1)]
    public string Message => message;

    #endregion

    #region Fields

    /// <summary>
    /// This field is only set in the constructor.
    /// </summary>
    private string message;

    #endregion
}
