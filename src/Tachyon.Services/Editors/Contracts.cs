using System.Collections.ObjectModel;
using System.ComponentModel;
using Epiforge.Extensions.Components;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Editors;

/// <summary>
///   Defines a timing formulas editor.
/// </summary>
public interface ITimingFormulasEditor : IDisposable, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the editor’s timing formulas.
    /// </summary>
    ReadOnlyObservableCollection<ITimingFormulasEditorFormula> Formulas { get; }

    /// <summary>
    ///   Gets a task that represents the initialization of the editor.
    /// </summary>
    Task Initialization { get; }

    /// <summary>
    ///   Gets a value indicating whether the editor has changes.
    /// </summary>
    bool IsChanged { get; }

    /// <summary>
    ///   Gets a value indicating whether the editor has been committed after changes.
    /// </summary>
    bool IsCommitted { get; }

    /// <summary>
    ///   Gets a value indicating whether the editor is conflicted compared to the underlying workspace.
    /// </summary>
    bool IsConflicted { get; }

    /// <summary>
    ///   Gets a value indicating whether the editor is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets the built-formula patterns available to the editor.
    /// </summary>
    IReadOnlyList<FormulaPattern> Patterns { get; }

    /// <summary>
    ///   Commits all completed changes.
    /// </summary>
    /// <returns>
    ///   <see langword="true" /> if the commit operation is completed successfully; otherwise,
    ///   <see langword="false" />.
    /// </returns>
    Task<bool> CommitAsync();

    /// <summary>
    ///   Adds a new timing formula with the specified kind, name, and formula.
    /// </summary>
    ITimingFormulasEditorFormula CreateFormula(TimingFormulaKind kind, string name, IFormulaNode formula);

    /// <summary>
    ///   Adds a new timing formula with the specified kind, starting from the recognized result of a pattern application.
    /// </summary>
    ITimingFormulasEditorFormula CreateFormula(TimingFormulaKind kind, IFormulaPatternApplication application);

    /// <summary>
    ///   Starts applying the specified formula pattern.
    /// </summary>
    IFormulaPatternApplication StartApplyingPattern(FormulaPattern pattern);

    /// <summary>
    ///   Starts drafting a formula pattern from the specified timing formula.
    /// </summary>
    IFormulaPatternDraft StartDraftingPattern(ITimingFormulasEditorFormula formula);
}

/// <summary>
///   Defines a timing formula edited in a <see cref="ITimingFormulasEditor" />.
/// </summary>
public interface ITimingFormulasEditorFormula : IDisposable, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the formula’s current name.
    /// </summary>
    string CurrentName { get; }

    /// <summary>
    ///   Gets the editor containing the formula.
    /// </summary>
    ITimingFormulasEditor Editor { get; }

    /// <summary>
    ///   Gets the edited formula.
    /// </summary>
    IEditorFormula Formula { get; }

    /// <summary>
    ///   Gets the formula’s unique identifier.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    ///   Gets a value indicating whether the formula has changes.
    /// </summary>
    bool IsChanged { get; }

    /// <summary>
    ///   Gets a value indicating whether the formula is conflicted compared to the underlying workspace.
    /// </summary>
    bool IsConflicted { get; }

    /// <summary>
    ///   Gets a value indicating whether the formula is created.
    /// </summary>
    bool IsCreated { get; }

    /// <summary>
    ///   Gets a value indicating whether the formula is the default timing formula.
    /// </summary>
    bool IsDefault { get; }

    /// <summary>
    ///   Gets a value indicating whether the formula is deleted.
    /// </summary>
    bool IsDeleted { get; }

    /// <summary>
    ///   Gets a value indicating whether the formula has been deleted elsewhere.
    /// </summary>
    bool IsDeletedElsewhere { get; }

    /// <summary>
    ///   Gets a value indicating whether the formula is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets the formula’s timing formula kind.
    /// </summary>
    TimingFormulaKind Kind { get; }

    /// <summary>
    ///   Gets or sets the formula’s current name.
    /// </summary>
    string Name { get; set; }

    /// <summary>
    ///   Applies the recognized result of a pattern application to the formula.
    /// </summary>
    void Apply(IFormulaPatternApplication application);

    /// <summary>
    ///   Deletes the formula.
    /// </summary>
    void Delete();

    /// <summary>
    ///   Sets the formula as the default timing formula.
    /// </summary>
    void MakeDefault();

    /// <summary>
    ///   Recognizes the formula against available built-formula patterns.
    /// </summary>
    IFormulaPatternApplication? Recognize();

    /// <summary>
    ///   Resets the formula.
    /// </summary>
    void Reset();
}

/// <summary>
///   Defines a view editor.
/// </summary>
public interface IViewEditor : IDisposable, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the built-formula patterns available to column editors.
    /// </summary>
    IReadOnlyList<FormulaPattern> ColumnPatterns { get; }

    /// <summary>
    ///   Gets the editor’s view columns.
    /// </summary>
    ReadOnlyObservableCollection<IViewEditorColumn> Columns { get; }

    /// <summary>
    ///   Gets the current value of the <see cref="IsAlertingByDefault" /> property.
    /// </summary>
    bool? CurrentIsAlertingByDefault { get; }

    /// <summary>
    ///   Gets the current value of the <see cref="Name" /> property.
    /// </summary>
    string? CurrentName { get; }

    /// <summary>
    ///   Gets a task that represents the initialization of the view editor.
    /// </summary>
    /// <remarks>
    ///   A view editor must not be used until its initialization has completed.
    /// </remarks>
    Task Initialization { get; }

    /// <summary>
    ///   Gets or sets a value indicating whether the view alerts users by default.
    /// </summary>
    bool IsAlertingByDefault { get; set; }

    /// <summary>
    ///   Gets a value indicating whether the view has been changed.
    /// </summary>
    bool IsChanged { get; }

    /// <summary>
    ///   Gets a value indicating whether the view has been committed after changes.
    /// </summary>
    bool IsCommitted { get; }

    /// <summary>
    ///   Gets a value indicating whether the view is conflicted compared to the underlying workspace.
    /// </summary>
    bool IsConflicted { get; }

    /// <summary>
    ///   Gets a value indicating whether the view is deleted elsewhere.
    /// </summary>
    bool IsDeletedElsewhere { get; }

    /// <summary>
    ///   Gets a value indicating whether the name of the view has been changed.
    /// </summary>
    bool IsNameChanged { get; }

    /// <summary>
    ///   Gets a value indicating whether the name of the view is conflicted compared to the underlying workspace.
    /// </summary>
    bool IsNameConflicted { get; }

    /// <summary>
    ///   Gets a value indicating whether the view is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets the kind of view to open.
    /// </summary>
    OneOf<UserViewKind, SelectionViewKind, TraitSubjectViewKind, ActiveAssignmentsViewKind> Kind { get; }

    /// <summary>
    ///   Gets the mode of the view editor.
    /// </summary>
    ViewEditorMode Mode { get; }

    /// <summary>
    ///   Gets or sets the name of the view.
    /// </summary>
    string? Name { get; set; }

    /// <summary>
    ///   Gets the editor’s view parameters.
    /// </summary>
    ReadOnlyObservableCollection<IViewEditorParameter> Parameters { get; }

    /// <summary>
    ///   Gets the selection predicate.
    /// </summary>
    IViewEditorFormula? Predicate { get; }

    /// <summary>
    ///   Gets the unique identifier of the view.
    /// </summary>
    Guid ViewId { get; }

    /// <summary>
    ///   Gets the visibility predicate.
    /// </summary>
    IViewEditorFormula? Visibility { get; }

    /// <summary>
    ///   Commits all completed changes since the view was opened or last committed.
    /// </summary>
    /// <returns>
    ///   <see langword="true" /> if the commit operation is completed successfully; otherwise,
    ///   <see langword="false" />.
    /// </returns>
    Task<bool> CommitAsync();

    /// <summary>
    ///   Creates a column with the specified name and display formula.
    /// </summary>
    IViewEditorColumn CreateColumn(string name, IFormulaNode display);

    /// <summary>
    ///   Creates a column from the recognized result of a pattern application.
    /// </summary>
    IViewEditorColumn CreateColumn(IFormulaPatternApplication application);

    /// <summary>
    ///   Creates a parameter with the specified name and data type. For a list data type, pass the trait it lists.
    /// </summary>
    IViewEditorParameter CreateParameter(string name, DataType dataType, Guid? traitId);

    /// <summary>
    ///   Declares a parameter that lets viewers choose any entity in the specified scope.
    /// </summary>
    IViewEditorParameter LetViewersChooseEntity(IEntityScope scope);

    /// <summary>
    ///   Resets the name of the view to the view’s current name as stored in its workspace.
    /// </summary>
    void ResetName();

    /// <summary>
    ///   Starts applying the specified built-formula pattern, targeting a column.
    /// </summary>
    IFormulaPatternApplication StartApplyingColumnPattern(FormulaPattern pattern);

    /// <summary>
    ///   Starts drafting a built-formula pattern from the specified column.
    /// </summary>
    IFormulaPatternDraft StartDraftingColumnPattern(IViewEditorColumn column);
}

/// <summary>
///   Defines a view column edited in an <see cref="IViewEditor" />.
/// </summary>
public interface IViewEditorColumn : IDisposable, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the current value of the <see cref="Name" /> property.
    /// </summary>
    string? CurrentName { get; }

    /// <summary>
    ///   Gets the column’s display formula.
    /// </summary>
    IViewEditorFormula Display { get; }

    /// <summary>
    ///   Gets the editor containing the column.
    /// </summary>
    IViewEditor Editor { get; }

    /// <summary>
    ///   Gets the column’s unique identifier.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    ///   Gets a value indicating whether the column has changes.
    /// </summary>
    bool IsChanged { get; }

    /// <summary>
    ///   Gets a value indicating whether the column is conflicted compared to the underlying workspace.
    /// </summary>
    bool IsConflicted { get; }

    /// <summary>
    ///   Gets a value indicating whether the column is created.
    /// </summary>
    bool IsCreated { get; }

    /// <summary>
    ///   Gets a value indicating whether the column is deleted.
    /// </summary>
    bool IsDeleted { get; }

    /// <summary>
    ///   Gets a value indicating whether the column is committed and deleted elsewhere compared to the underlying
    ///   workspace.
    /// </summary>
    bool IsDeletedElsewhere { get; }

    /// <summary>
    ///   Gets a value indicating whether the column is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets or sets the name of the column.
    /// </summary>
    string? Name { get; set; }

    /// <summary>
    ///   Creates example parameters for example lookup based on the specified example and filter.
    /// </summary>
    IReadOnlyList<IViewEditorParameter> AddExampleFilter(IViewEntryValue example, ViewEditorExampleFilter filter);

    /// <summary>
    ///   Deletes the column.
    /// </summary>
    void Delete();

    /// <summary>
    ///   Gets the available example lookup filters for the specified example.
    /// </summary>
    IReadOnlyList<ViewEditorExampleFilter> GetExampleFilters(IViewEntryValue example);

    /// <summary>
    ///   Resets the column.
    /// </summary>
    void Reset();
}

/// <summary>
///   Defines a formula edited in a <see cref="IViewEditor" />.
/// </summary>
public interface IViewEditorFormula : IEditorFormula, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the column that owns the formula, if any.
    /// </summary>
    IViewEditorColumn? Column { get; }

    /// <summary>
    ///   Gets the editor containing the formula.
    /// </summary>
    IViewEditor? Editor { get; }

    /// <summary>
    ///   Gets the formula’s role in its view.
    /// </summary>
    ViewEditorFormulaRole Role { get; }

    /// <summary>
    ///   Applies the recognized result of a built formula pattern application to the formula.
    /// </summary>
    void Apply(IFormulaPatternApplication application);

    /// <summary>
    ///   Recognizes the formula against available built-formula patterns for its role in the view.
    /// </summary>
    IFormulaPatternApplication? Recognize();
}

/// <summary>
///   Defines a view parameter edited in an <see cref="IViewEditor" />.
/// </summary>
public interface IViewEditorParameter : IDisposable, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the current value of the <see cref="Name" /> property.
    /// </summary>
    string? CurrentName { get; }

    /// <summary>
    ///   Gets the parameter’s data type.
    /// </summary>
    DataType DataType { get; }

    /// <summary>
    ///   Gets the editor containing the parameter.
    /// </summary>
    IViewEditor Editor { get; }

    /// <summary>
    ///   Gets the parameter’s unique identifier.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    ///   Gets a value indicating whether the parameter has changes.
    /// </summary>
    bool IsChanged { get; }

    /// <summary>
    ///   Gets a value indicating whether the parameter is conflicted compared to the underlying workspace.
    /// </summary>
    bool IsConflicted { get; }

    /// <summary>
    ///   Gets a value indicating whether the parameter is created.
    /// </summary>
    bool IsCreated { get; }

    /// <summary>
    ///   Gets a value indicating whether the parameter is deleted.
    /// </summary>
    bool IsDeleted { get; }

    /// <summary>
    ///   Gets a value indicating whether the parameter is committed and deleted elsewhere compared to the underlying
    ///   workspace.
    /// </summary>
    bool IsDeletedElsewhere { get; }

    /// <summary>
    ///   Gets a value indicating whether the parameter is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets or sets the name of the parameter.
    /// </summary>
    string? Name { get; set; }

    /// <summary>
    ///   Gets the formulas referencing the parameter.
    /// </summary>
    IReadOnlyList<IViewEditorFormula> References { get; }

    /// <summary>
    ///   Gets the ID of the trait the parameter is a list of, or <see langword="null" /> if not a list parameter.
    /// </summary>
    Guid? TraitId { get; }

    /// <summary>
    ///   Deletes the parameter.
    /// </summary>
    void Delete();

    /// <summary>
    ///   Resets the parameter.
    /// </summary>
    void Reset();
}

/// <summary>
///   The example lookup filters a view editor column offers.
/// </summary>
public enum ViewEditorExampleFilter
{
    /// <summary>
    ///   Entries like the example.
    /// </summary>
    Like,

    /// <summary>
    ///   Entries unlike the example.
    /// </summary>
    Unlike,

    /// <summary>
    ///   Entries at least the example.
    /// </summary>
    AtLeast,

    /// <summary>
    ///   Entries at most the example.
    /// </summary>
    AtMost,

    /// <summary>
    ///   Lets viewers choose the value.
    /// </summary>
    LetViewersChoose,

    /// <summary>
    ///   Lets viewers choose a range of values.
    /// </summary>
    LetViewersChooseRange
}

/// <summary>
///   The role of a formula in a view.
/// </summary>
public enum ViewEditorFormulaRole
{
    /// <summary>
    ///   The selection predicate.
    /// </summary>
    Predicate,

    /// <summary>
    ///   The visibility predicate.
    /// </summary>
    Visibility,

    /// <summary>
    ///   A column’s display formula.
    /// </summary>
    Display
}

/// <summary>
///   The mode of a view editor.
/// </summary>
public enum ViewEditorMode
{
    /// <summary>
    ///   The editor is creating a view.
    /// </summary>
    Creating,

    /// <summary>
    ///   The editor is modifying a view.
    /// </summary>
    Modifying
}
