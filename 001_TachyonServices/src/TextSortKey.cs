namespace Tachyon.Services;

sealed partial class TextSortKey : IComparable
{
    private readonly byte[] keyData;
}
