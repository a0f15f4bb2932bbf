using MessagePack;

namespace Tachyon.Data;

/// <summary>A value of a category (horizontal axis) or series (legend group). The Key is machine-stable: the category GUID, "YYYY-MM" bucket, or list-value GUID. Other is the reserved key of the long-tail bucket.</summary>
[MessagePackObject]
public sealed class ChartGroup(
    string key,
    IViewEntryValue value,
    bool isOther,
    IReadOnlyList<IViewEntryValue>? subvalues
)
{
    /// <summary>
    /// The ASCII Unit Separator, used between nested group keys. It is banned from user-entered
    /// text, so it can't appear inside a date-bucket or text-value key and make two distinct
    /// groups produce the same key.
    /// </summary>
    public const char KeySeparator = '\u001F';

    /// <summary>The machine-stable key: a category GUID, a "YYYY-MM" bucket, or a list-value GUID.</summary>
    [Key(0)] public string Key => key;

    /// <summary>The display value: a category name, a formatted bucket, list-value markup, or nil for a category's blank row or column.</summary>
    [Key(1)] public IViewEntryValue Value => value;

    /// <summary>True for the merged long-tail "Other" group.</summary>
    [Key(2)] public bool IsOther => isOther;

    /// <summary>For a category column, the subvalues of this category instance, one per subcategory column, in subcategory column order; null otherwise.</summary>
    [Key(3)] public IReadOnlyList<IViewEntryValue>? Subvalues => subvalues;
}
