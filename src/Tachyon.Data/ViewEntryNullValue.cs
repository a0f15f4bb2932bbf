using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// View value representing a `null`.
/// </summary>
[MessagePackObject]
public class ViewEntryNullValue : IViewEntryValue
{
    #region Properties

    /// <summary>
    /// Every null entry can share this one instance because the type holds no state. Only the Type
    /// discriminator at key 0 is written.
    /// </summary>
    private static readonly ViewEntryNullValue instance = new();

    /// <summary>
    /// Singleton <see cref="ViewEntryNullValue" /> instance for reuse in view entries.
    /// </summary>
    public static ViewEntryNullValue Instance => instance;

    /// <summary>
    /// ./<see cref="ViewEntryValueType.Null" />
    /// </summary>
    [Key(0)]
    public ViewEntryValueType Type => ViewEntryValueType.Null;

    #endregion
}
