/*
 * Three optional settings, each null unless set: view id, duplicate-view id and scope.
 */
using Tachyon.Data;

namespace Tachyon.Services.Folios.Editors;

public class ViewEditorOptions
{
    public Guid? DuplicateViewId { get; init; }

    public IEntityScope? Scope { get; init; }

    public Guid? ViewId { get; init; }
}
