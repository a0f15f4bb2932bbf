/*
 * Represents one row of the timing formula editor. A row has a kind, a fixed id, three names (as
 * loaded, as edited and as now stored) and a value object holding its formula. The owning editor
 * writes the status flags. Edits made here change the name, the deletion mark or the value and
 * then call the editor, which recomputes every row under its lock.
 */
using Autofac;
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// A formula of a <see cref="FolioTimingFormulasEditor"/>.
/// </summary>
public partial class FolioTimingFormulasEditorFormula : SyncDisposable, ITimingFormulasEditorFormula
{
    /// <summary>
    /// The stored name as last refreshed. It stays null for a row created in the editor.
    /// </summary>
    private string? currentName;
    readonly FolioTimingFormulasEditor editor;
    private bool isChanged;
    private bool isConflicted;
    private bool isDefault;
    private bool isDeleted;
    private bool isDeletedElsewhere;
    private bool isValid;
    private string? name;
    /// <summary>
    /// The name at construction, compared with Name to detect a change and with CurrentName to
    /// detect a conflict.
    /// </summary>
    private readonly string baselineName;
    readonly FolioTimingFormulasEditorValue folioFormula;
    readonly Guid id;
    /// <summary>
    /// True for a row added in this editor. Commit sends it as created and never as a deletion.
    /// </summary>
    readonly bool isCreated;
    readonly TimingFormulaKind kind;
    private string? proposedName;

    internal string BaselineName => baselineName;

    /// <inheritdoc/>
    public string? CurrentName { get => currentName; internal set => SetBackedProperty(ref currentName, in value); }

    /// <inheritdoc/>
    public ITimingFormulasEditor Editor => editor;

    internal FolioTimingFormulasEditorValue FolioFormula => folioFormula;

    /// <inheritdoc/>
    public IEditorFormula Formula => folioFormula;

    /// <inheritdoc/>
    public Guid Id => id;

    /// <inheritdoc/>
    public bool IsChanged { get => isChanged; internal set => SetBackedProperty(ref isChanged, in value); }

    /// <inheritdoc/>
    public bool IsConflicted { get => isConflicted; internal set => SetBackedProperty(ref isConflicted, in value); }

    /// <inheritdoc/>
    public bool IsCreated => isCreated;

    /// <inheritdoc/>
    public bool IsDefault { get => isDefault; internal set => SetBackedProperty(ref isDefault, in value); }

    /// <inheritdoc/>
    public bool IsDeleted { get => isDeleted; internal set => SetBackedProperty(ref isDeleted, in value); }

    /// <inheritdoc/>
    public bool IsDeletedElsewhere { get => isDeletedElsewhere; internal set => SetBackedProperty(ref isDeletedElsewhere, in value); }

    /// <inheritdoc/>
    public bool IsValid { get => isValid; internal set => SetBackedProperty(ref isValid, in value); }

    /// <inheritdoc/>
    public TimingFormulaKind Kind => kind;

    /// <inheritdoc/>
    public string? Name { get => name; set { if (SetBackedProperty(ref name, in value)) editor.Update(); } }

    internal string? ProposedName { get => proposedName; set => proposedName = value; }

    /// <summary>
    /// Edited and baseline names start equal, so a fresh row shows no name change.
    /// </summary>
    internal FolioTimingFormulasEditorFormula(FolioTimingFormulasEditor editor, Guid id, TimingFormulaKind kind, string name, bool isCreated)
    {
        this.editor = editor;
        this.id = id;
        this.kind = kind;
        this.isCreated = isCreated;
        baselineName = this.name = name;
        // A created row has no stored counterpart, so its current name starts null.
        currentName = isCreated ? null : name;
        // Each row owns its own value object, tied to the same editor.
        folioFormula = new(editor);
    }

    /// <inheritdoc/>
    public void Apply(IFormulaPatternApplication application)
    {
        // Writes the field directly and keeps the current name when the application gives none,
        // then raises the notification by hand. This skips the setter's editor update and leaves
        // the update to the value assignment below.
        name = application.Name ?? name;
        OnPropertyChanged(nameof(Name));
        folioFormula.Value = application.Formula;
    }

    /// <inheritdoc/>
    public void Delete()
    {
        // Only marks the row. It stays in the editor's list, so Reset can undo the deletion and
        // commit can send its id.
        IsDeleted = true;
        editor.Update();
    }

    /// <inheritdoc/>
    public void MakeDefault() => editor.MakeDefault(this);

    /// <inheritdoc/>
    public IFormulaPatternApplication? Recognize() => editor.Recognize(this);

    /// <inheritdoc/>
    public void Reset()
    {
        // Undoes deletion and renaming. The value goes back to the stored formula when one was
        // seen, otherwise to the loaded one.
        IsDeleted = false;
        name = baselineName;
        OnPropertyChanged(nameof(Name));
        folioFormula.Reset();
    }
}
