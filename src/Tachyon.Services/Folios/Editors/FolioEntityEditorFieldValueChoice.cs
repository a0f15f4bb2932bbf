using Epiforge.Extensions.Components;
namespace Tachyon.Services.Folios.Editors;

using Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

/// <summary>Choice for picking a reference value in a <see cref="FolioEntityEditorField" />.</summary>
public class FolioEntityEditorFieldValueChoice : SyncDisposable, IEntityEditorFieldValueChoice
{
    internal FolioEntityEditorFieldValueChoice(object value, IViewEntry? entry, bool isHidden)
    {
        Value = value;
        Entry = entry!;
        IsHidden = isHidden;
    }

    /// <inheritdoc />
    public IViewEntry Entry { get; }

    /// <inheritdoc />
    public bool IsHidden { get; }

    /// <inheritdoc />
    public object Value { get; }
}
