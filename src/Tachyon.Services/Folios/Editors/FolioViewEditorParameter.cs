/*
 * Models one view parameter inside a view editor. It keeps the loaded, stored and edited names, a
 * fixed data type, an optional trait id, and the list of References that the editor assigns. The
 * editor sets the status flags. Setting Name goes through the editor's async rename. If that
 * rename fails, the editor reports the error and rechecks parameter status and changes. Delete and
 * Reset change only local state, then call the editor's ObserveChanges.
 */
using System.Diagnostics.CodeAnalysis;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

public class FolioViewEditorParameter(FolioViewEditor editor, ViewParameterDefinition viewParameter, BindingKind binding) : SyncDisposable, IViewEditorParameter
{
    /// <summary>
    /// Stays null until the editor sets CurrentName. The getter's null-forgiving operator hides
    /// that.
    /// </summary>
    string? currentName;
    readonly FolioViewEditor editor = editor;
    bool isChanged;
    bool isConflicted;
    bool isDeleted;
    bool isDeletedElsewhere;
    bool isValid;
    string name = viewParameter.Name;
    /// <summary>
    /// Stays null until the editor assigns References. Reading it earlier returns null.
    /// </summary>
    IReadOnlyList<IViewEditorFormula>? references;

    readonly string baselineName = viewParameter.Name;

    internal string BaselineName => baselineName;

    [MemberNotNull(nameof(currentName))]
    public string CurrentName
    {
        get => currentName!;
        internal set => SetField(ref currentName, value);
    }

    /// <summary>
    /// Copied once from the definition. Nothing in this class can change it.
    /// </summary>
    readonly DataType dataType = viewParameter.DataType;

    public DataType DataType => dataType;

    public IViewEditor Editor => editor;

    readonly Guid id = viewParameter.Id;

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
    /// True only when the binding is CreationRequired.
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
        // Does not store the value. A failed rename is reported, and the editor then rechecks
        // parameter status and changes, all on the faulting thread.
        set
        {
            ThrowIfDisposed();
            editor.SetViewParameterNameAsync(this, value).AsTask().ContinueWith(task =>
            {
                editor.TaskManager.ObserveException(task.Exception!);
                editor.ObserveParametersStatus(editor.statusGate!);
                editor.ObserveChanges();
            }, TaskContinuationOptions.ExecuteSynchronously | TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    /// <summary>
    /// Assigned only by the editor. Consumers must not read it before that.
    /// </summary>
    [MemberNotNull(nameof(references))]
    public IReadOnlyList<IViewEditorFormula> References
    {
        get => references!;
        internal set => SetField(ref references, value);
    }

    /// <summary>
    /// Null when the definition carries no trait id.
    /// </summary>
    readonly Guid? traitId = viewParameter.TraitId;

    public Guid? TraitId => traitId;

    /// <summary>
    /// The view's parameter this one is bound to, when there is one.
    /// </summary>
    internal Tachyon.Services.Views.IViewParameter? ViewParameter { get; init; }

    /// <summary>
    /// Raises notification under "Name" so that observers of Name see changes the editor makes.
    /// </summary>
    internal void SetName(string value) => SetField(ref name, value, nameof(Name));

    public void Delete()
    {
        IsDeleted = true;
        editor.ObserveChanges();
    }

    /// <summary>
    /// Unlike the column's Reset, this calls ObserveChanges itself, because there is no formula to
    /// reset.
    /// </summary>
    public void Reset()
    {
        IsDeleted = false;
        SetName(baselineName);
        editor.ObserveChanges();
    }
}
