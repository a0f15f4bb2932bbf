namespace Tachyon.Services;

sealed partial class TextSortKey : IComparable
{
    private readonly byte[] keyData;

    /// <summary>
    /// The key of the text as the culture's comparison sorts it.
    /// </summary>
    public TextSortKey(System.Globalization.CompareInfo compareInfo, string text) =>
        keyData = compareInfo.GetSortKey(text).KeyData;

    /// <summary>
    /// Compares the key bytes in order, as the culture's sort keys compare; a key comes before any
    /// longer key it starts.
    /// </summary>
    public int CompareTo(object? obj) =>
        obj is TextSortKey other ? ((ReadOnlySpan<byte>)keyData).SequenceCompareTo(other.keyData) : 1;
}
