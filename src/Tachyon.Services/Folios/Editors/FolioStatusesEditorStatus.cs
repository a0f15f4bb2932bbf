/*
 * Wraps one status in the editor, holding its name and alerting flag as loaded (the baseline), as
 * edited, and as now stored (the current), with its formula and visibility as
 * FolioStatusesEditorValue objects. Every change, whether a setter, SetCurrent from the editor's
 * observation, Delete or Reset, ends in Update, which recomputes changed, conflicted and valid and
 * then asks the editor to roll them up.
 */
using Epiforge.Extensions.Components;
namespace Tachyon.Services.Folios.Editors;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autofac;
using Dynamo;
using Tachyon.Data;
using Tachyon.Services.Editors;

/// <summary>Folio-backed <see cref="IStatusesEditorStatus" /> of a <see cref="FolioStatusesEditor" /></summary>
public class FolioStatusesEditorStatus : SyncDisposable, IStatusesEditorStatus
{
    /// <summary>
    /// Null for a status created here until a stored version arrives.
    /// </summary>
    bool? currentIsAlertingByDefault;

    string? currentName;

    readonly FolioStatusesEditor editor;

    bool isAlertingByDefault;

    bool isChanged;

    bool isConflicted;

    bool isDeleted;

    /// <summary>
    /// Set when the stored status disappears; only a stored status can be deleted elsewhere.
    /// </summary>
    bool isDeletedElsewhere;

    bool isValid;

    string? name;

    internal bool BaselineIsAlertingByDefault { get; }

    internal string BaselineName { get; }

    /// <inheritdoc />
    public bool? CurrentIsAlertingByDefault { get => currentIsAlertingByDefault; internal set => SetProperty(ref currentIsAlertingByDefault, value); }

    /// <inheritdoc />
    public string CurrentName { get => currentName!; internal set => SetProperty(ref currentName, value); }

    /// <inheritdoc />
    public IStatusesEditor Editor { get; }

    internal FolioStatusesEditorValue FolioFormula { get; }

    internal FolioStatusesEditorValue FolioVisibility { get; }

    /// <inheritdoc />
    public IEditorFormula Formula { get; }

    /// <inheritdoc />
    public Guid Id { get; }

    /// <inheritdoc />
    public bool IsAlertingByDefault { get => isAlertingByDefault; set { if (SetProperty(ref isAlertingByDefault, value)) Update(); } }

    /// <inheritdoc />
    public bool IsChanged { get => isChanged; internal set => SetProperty(ref isChanged, value); }

    /// <inheritdoc />
    public bool IsConflicted { get => isConflicted; internal set => SetProperty(ref isConflicted, value); }

    /// <inheritdoc />
    public bool IsCreated { get; }

    /// <inheritdoc />
    public bool IsDeleted { get => isDeleted; internal set => SetProperty(ref isDeleted, value); }

    /// <inheritdoc />
    public bool IsDeletedElsewhere { get => isDeletedElsewhere; internal set => SetProperty(ref isDeletedElsewhere, value); }

    /// <inheritdoc />
    public bool IsValid { get => isValid; internal set => SetProperty(ref isValid, value); }

    /// <inheritdoc />
    public string Name { get => name!; set { if (SetProperty(ref name, value)) Update(); } }

    /// <summary>
    /// Set to the name given at construction.
    /// </summary>
    internal string ProposedName { get; set; }

    /// <inheritdoc />
    public IEditorFormula Visibility { get; }

    /// <summary>
    /// A status as stored, or created in the editor.
    /// </summary>
    internal FolioStatusesEditorStatus(FolioStatusesEditor editor, Guid id, string name, IFormulaNode? formula, IFormulaNode? visibility, bool isAlertingByDefault, bool isCreated)
    {
        this.editor = editor;
        Editor = editor;
        Id = id;
        IsCreated = isCreated;
        BaselineName = ProposedName = this.name = name;
        BaselineIsAlertingByDefault = this.isAlertingByDefault = isAlertingByDefault;
        // A stored status starts with its current equal to its baseline; a created status has no
        // current values.
        if (!isCreated)
        {
            currentName = name;
            currentIsAlertingByDefault = isAlertingByDefault;
        }
        // The formula is required and the visibility optional.
        Formula = FolioFormula = new FolioStatusesEditorValue(editor, formula, true, isCreated);
        Visibility = FolioVisibility = new FolioStatusesEditorValue(editor, visibility, false, isCreated);
        // The editor ignores this Update until it is initialized.
        Update();
    }

    /// <summary>
    /// Takes the status as stored now; anything other than what was loaded is a conflict.
    /// </summary>
    internal void SetCurrent(Tachyon.Services.Statuses.IStatus? status)
    {
        // No stored status means it was deleted elsewhere, which matters only for a status that
        // was loaded.
        if (status is null)
            IsDeletedElsewhere = !IsCreated;
        else
        {
            CurrentName = status.Name;
            CurrentIsAlertingByDefault = status.IsAlertingByDefault;
            FolioFormula.SetCurrent(status.Formula);
            FolioVisibility.SetCurrent(status.Visibility);
        }
        Update();
    }

    internal void Update()
    {
        // A created status is always changed; renaming back to the baseline name makes a loaded
        // status unchanged again.
        IsChanged = IsCreated || IsDeleted || Name != BaselineName || IsAlertingByDefault != BaselineIsAlertingByDefault || FolioFormula.IsChanged || FolioVisibility.IsChanged;
        // Only a loaded status can conflict, either by deletion or by its stored name, flag or
        // formulas moving away from the baseline.
        IsConflicted = IsDeletedElsewhere || !IsCreated && (CurrentName != BaselineName || CurrentIsAlertingByDefault != BaselineIsAlertingByDefault || FolioFormula.IsConflicted || FolioVisibility.IsConflicted);
        // A deleted status is always valid; otherwise the name must not be blank and both formulas
        // must be valid.
        IsValid = IsDeleted || !string.IsNullOrWhiteSpace(Name) && FolioFormula.IsValid && FolioVisibility.IsValid;
        editor.Update();
    }

    /// <inheritdoc />
    public void Apply(Services.Formulas.IFormulaPatternApplication application)
    {
        // Keeps the current name when the application has none; the Name and formula setters each
        // trigger their own updates.
        Name = application.Name ?? Name;
        Formula.Value = application.Formula!;
    }

    /// <inheritdoc />
    public void Delete()
    {
        // The IsDeleted setter does not update by itself, so Update runs here; the status stays in
        // the list until commit.
        IsDeleted = true;
        Update();
    }

    /// <inheritdoc />
    public Services.Formulas.IFormulaPatternApplication Recognize() => editor.Recognize(this)!;

    /// <inheritdoc />
    public void Reset()
    {
        // The Name and flag setters update only on an actual change, so the final Update also
        // covers IsDeleted and the formula resets.
        IsDeleted = false;
        Name = BaselineName;
        IsAlertingByDefault = BaselineIsAlertingByDefault;
        FolioFormula.Reset();
        FolioVisibility.Reset();
        Update();
    }

    /// <summary>
    /// Commit sends the edited name, formulas and flag.
    /// </summary>
    internal StatusDefinition ToDefinition() => new(Id, Name, Formula.Value, Visibility.Value, IsAlertingByDefault);
}
