using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Pagination state for a perspective virtualizing view presenter.
/// </summary>
[MessagePackObject]
public readonly struct ViewPerspectivePagerPagination : IEquatable<ViewPerspectivePagerPagination>
{
    #region Construction

    /// <param name="pageSize"><see cref="PageSize" />.</param>
    /// <param name="currentPage"><see cref="CurrentPage" />.</param>
    public ViewPerspectivePagerPagination(int? pageSize, int currentPage)
    {
        // A null page size means no paging, and EntryRange then covers every entry. The current
        // page is not checked for a negative value.
        this.pageSize = pageSize;
        this.currentPage = currentPage;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Range of entry indices on the current page.
    /// </summary>
    [IgnoreMember]
    public Range EntryRange => PageSize == null ? ..
        : new(
            CurrentPage * PageSize.Value,
            (CurrentPage + 1) * PageSize.Value
        );

    /// <summary>Number of entries to show per page.</summary>
    [Key(0)]
    public int? PageSize => pageSize;

    /// <summary>Current page. Zero-indexed.</summary>
    [Key(1)]
    public int CurrentPage => currentPage;

    #endregion

    #region Methods

    /// <inheritdoc />
    public bool Equals(ViewPerspectivePagerPagination other) =>
        PageSize == other.PageSize && CurrentPage == other.CurrentPage;

    /// <inheritdoc />
    public override bool Equals(object? obj) => obj is ViewPerspectivePagerPagination other && Equals(other);

    /// <inheritdoc />
    public override int GetHashCode() => HashCode.Combine(PageSize, CurrentPage);

    #endregion

    #region Fields

    private readonly int? pageSize;
    private readonly int currentPage;

    #endregion
}
