using Epiforge.Extensions.Components;
namespace Tachyon.Services.Folios.Editors;

using Dynamo;
using Tachyon.Services.Editors;
using Views;

/// <summary>Choice for picking a reference value in a <see cref="FolioEntityEditorField" />.</summary>
public class FolioEntityEditorFieldValueChoice : SyncDisposable, IEntityEditorFieldValueChoice
{
    /// <inheritdoc />
    public IViewEntry Entry { get; }

    /// <inheritdoc />
    public bool IsHidden { get; }

    /// <inheritdoc />
    public object Value { get; }
}
