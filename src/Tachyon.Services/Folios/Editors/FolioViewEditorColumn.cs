/*
 * Models one column inside a view editor. It keeps three names: the name as loaded (BaselineName),
 * the name as stored now (CurrentName, set by the editor) and the name being edited (Name). It
 * also keeps status flags that the editor sets, and a display formula. Setting Name does not store
 * the value here; it passes the value to the editor's async rename. If that rename fails, the
 * editor is told to report the error and recheck column status and changes. Delete and Reset only
 * change local state, and both call back into the editor.
 */
using System.Diagnostics.CodeAnalysis;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

public class FolioViewEditorColumn(FolioViewEditor editor, ViewColumnDefinition viewColumn, BindingKind binding) : SyncDisposable, IViewEditorColumn
{
    /// <summary>
    /// Stays null until the editor sets CurrentName. The getter uses the null-forgiving operator,
    /// so reading it earlier returns null even though the type says it can't be null.
    /// </summary>
    string? currentName;
    readonly FolioViewEditor editor = editor;
    bool isChanged;
    bool isConflicted;
    bool isDeleted;
    bool isDeletedElsewhere;
    bool isValid;
    string name = viewColumn.Name;

    /// <summary>
    /// The name as loaded, fixed for the column's lifetime. Reset goes back to it.
    /// </summary>
    readonly string baselineName = viewColumn.Name;

    internal string BaselineName => baselineName;

    [MemberNotNull(nameof(currentName))]
    public string CurrentName
    {
        get => currentName!;
        internal set => SetField(ref currentName, value);
    }

    /// <summary>
    /// Only a Bound column gives its formula a baseline. With CreationRequired the baseline stays
    /// null, so the formula's Update compares its display value against null and reports it as
    /// changed.
    /// </summary>
    readonly FolioViewEditorFormula folioDisplay = new(editor, viewColumn.Display, binding == BindingKind.Bound);

    public IViewEditorFormula Display => folioDisplay;

    public IViewEditor Editor => editor;

    internal FolioViewEditorFormula FolioDisplay => folioDisplay;

    readonly Guid id = viewColumn.Id;

    public Guid Id => id;

    public bool IsChanged
    {
        get => isChanged;
        internal set => SetField(ref isChanged, value);
    }

    public bool IsConflicted
    {
        get => isConflicted;
        internal set => SetField(ref isConflicted, value);
    }

    /// <summary>
    /// True only for CreationRequired. Other binding kinds give false.
    /// </summary>
    readonly bool isCreated = binding == BindingKind.CreationRequired;

    public bool IsCreated => isCreated;

    public bool IsDeleted
    {
        get => isDeleted;
        internal set => SetField(ref isDeleted, value);
    }

    public bool IsDeletedElsewhere
    {
        get => isDeletedElsewhere;
        internal set => SetField(ref isDeletedElsewhere, value);
    }

    public bool IsValid
    {
        get => isValid;
        internal set => SetField(ref isValid, value);
    }

    public string Name
    {
        get => name;
        // The value is not kept here. Name changes only when the editor's path calls SetName. The
        // continuation runs only when the task faults, and it runs on the thread that completes
        // the task.
        set
        {
            // Only this setter checks for disposal. Delete, Reset and SetName do not.
            ThrowIfDisposed();
            editor.SetColumnNameAsync(this, value).AsTask().ContinueWith(task =>
            {
                editor.TaskManager.ObserveException(task.Exception!);
                editor.ObserveColumnsStatus(editor.statusGate!);
                editor.ObserveChanges();
            }, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    internal string? ProposedName { get; set; }

    /// <summary>
    /// The display formula, as the editor reads it.
    /// </summary>
    internal FolioViewEditorFormula FolioFormula => folioDisplay;

    /// <summary>
    /// The view's column this one is bound to, when there is one.
    /// </summary>
    internal Tachyon.Services.Views.IViewColumn? Definition { get; init; }

    /// <summary>
    /// Raises notification under "Name", so bindings to Name update when the editor changes the
    /// name directly.
    /// </summary>
    internal void SetName(string value) => SetField(ref name, value, nameof(Name));

    /// <summary>
    /// Hands this column to the editor, which builds the filter and returns the parameters it
    /// produced.
    /// </summary>
    public IReadOnlyList<IViewEditorParameter> AddExampleFilter(IViewEntryValue example, ViewEditorExampleFilter filter) => editor.AddExampleFilter(this, example, filter);

    /// <summary>
    /// Only marks the column as deleted. The editor's ObserveChanges then recomputes its overall
    /// state.
    /// </summary>
    public void Delete()
    {
        IsDeleted = true;
        editor.ObserveChanges();
    }

    public IReadOnlyList<ViewEditorExampleFilter> GetExampleFilters(IViewEntryValue example) => FolioViewEditor.GetExampleFilters(example);

    /// <summary>
    /// Clears IsDeleted and restores the loaded name. The display formula's Reset goes back to its
    /// stored value, or to the loaded value if none is stored, through the editor's async formula
    /// setter. IsChanged, IsConflicted and IsDeletedElsewhere are left for the editor to recompute.
    /// </summary>
    public void Reset()
    {
        IsDeleted = false;
        SetName(baselineName);
        folioDisplay.Reset();
    }
}
