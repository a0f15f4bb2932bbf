using Nito.AsyncEx;
using Tachyon.Data;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Represents the options to create a <see cref="IViewPerspectivePager"/>
/// </summary>
public class ViewPerspectivePagerOptions
{
    /// <summary>
    /// The view perspective entity lock
    /// </summary>
    public required AsyncLock EntitiesLock { get; init; }

    /// <summary>
    /// <see langword="true"/> to have the pager only comprise view entries that contain the values of the first column
    /// </summary>
    public bool IsFirstColumnOnly { get; init; }

    /// <summary>
    /// The pagination
    /// </summary>
    public ViewPerspectivePagerPagination Pagination { get; init; } = new();

    /// <summary>
    /// The perspective being paged
    /// </summary>
    public required IFolioViewPerspective Perspective { get; init; }

    /// <summary>
    /// The selection elision perspectives
    /// </summary>
    public IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> SelectionPerspectives { get; init; } = new Dictionary<IEntityScope, IFolioViewPerspective>();
}
