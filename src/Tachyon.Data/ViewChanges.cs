using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Specifies changes to perform on a <see cref="View" />.
/// </summary>
[MessagePackObject]
public class ViewChanges
{
    /// <param name="viewId">The identifier of the <see cref="View" /> to update.</param>
    /// <param name="entityScope">The new <see cref="IEntityScope" /> for the <see cref="View" />, if changing.</param>
    /// <param name="name">The new name for the <see cref="View" />, if changing.</param>
    /// <param name="isPredicateChanged">
    /// A flag indicating if <paramref name="predicate" /> was changed (regardless of whether
    /// values were added, removed, or changed).
    /// </param>
    /// <param name="predicate">
    /// A <see cref="IFormulaNode" /> tree indicating parameters that a user must assign to query the
    /// <see cref="View" />, if changing.
    /// </param>
    /// <param name="isVisibilityChanged">
    /// A flag indicating if <paramref name="visibility" /> was changed (regardless of whether
    /// values were added, removed, or changed).
    /// </param>
    /// <param name="visibility">
    /// If present, a <see cref="IFormulaNode" /> tree that must evaluate to true against the relevant
    /// <see cref="IEntity" />s for the <see cref="View"/> to be presented to the user.
    /// </param>
    /// <param name="createdParameters">
    /// <see cref="ViewParameterDefinition" />s to create in the order in which they would be evaluated being placed into
    /// the <see cref="View"/>.
    /// </param>
    /// <param name="renamedParameters">
    /// <see cref="ViewParameterDefinition" />s to rename, keyed by the parameter identifier and
    /// valued by the new parameter name.
    /// </param>
    /// <param name="deletedParameterIds">
    /// <see cref="ViewParameterDefinition" />s to remove by their identifiers from the
    /// <see cref="View" />.
    /// </param>
    /// <param name="createdColumns">
    /// <see cref="ViewColumnDefinition" />s to create in the order in which they should appear in the presented
    /// <see cref="View" />.
    /// </param>
    /// <param name="updatedColumns">
    /// <see cref="ViewColumnDefinition" />s to update in the presented
    /// <see cref="View" />.
    /// </param>
    /// <param name="deletedColumnIds">
    /// <see cref="ViewColumnDefinition" />s to delete in the presented
    /// <see cref="View" />.
    /// </param>
    /// <param name="isAlertingByDefault">
    /// A nullable flag indicating if View should have alerting on by default when it is first subscribed.
    /// </param>
    public ViewChanges(
        Guid viewId,
        IEntityScope? entityScope,
        string? name,
        bool isPredicateChanged,
        IFormulaNode? predicate,
        bool isVisibilityChanged,
        IFormulaNode? visibility,
        IReadOnlyList<ViewParameterDefinition>? createdParameters,
        IReadOnlyDictionary<Guid, string>? renamedParameters,
        IReadOnlyList<Guid>? deletedParameterIds,
        IReadOnlyList<ViewColumnDefinition>? createdColumns,
        IReadOnlyList<ViewColumnDefinition>? updatedColumns,
        IReadOnlyList<Guid>? deletedColumnIds,
        bool? isAlertingByDefault)
    {
        // Every member is optional except the id. A null means leave it unchanged, and an empty
        // list means nothing to do.
        ViewId = viewId;
        EntityScope = entityScope;
        Name = name;
        // Predicate and visibility each carry a changed flag because null is a valid new value for
        // them. Without the flag, clearing a predicate could not be told apart from leaving it
        // alone. Apply the new value only when its flag is true.
        IsPredicateChanged = isPredicateChanged;
        Predicate = predicate;
        IsVisibilityChanged = isVisibilityChanged;
        // A null visibility with its flag set clears the condition, which the property summary
        // gives as always visible.
        Visibility = visibility;
        // Created parameters keep their list order, because that is the order in which they are
        // evaluated. Renames are keyed by parameter id, and deletions are given as ids.
        CreatedParameters = createdParameters;
        RenamedParameters = renamedParameters;
        DeletedParameterIds = deletedParameterIds;
        // Created columns keep their list order as display order. Updated columns are matched by
        // their own id. The order of deletes, renames and creates is decided by whatever applies
        // these changes, not by this type.
        CreatedColumns = createdColumns;
        UpdatedColumns = updatedColumns;
        DeletedColumnIds = deletedColumnIds;
        // A null means no change to the default. A value of true or false sets it.
        IsAlertingByDefault = isAlertingByDefault;
    }

    /// <summary>
    /// The identifier of the <see cref="View" /> to update.
    /// </summary>
    [Key(0)]
    public Guid ViewId { get; }

    /// <summary>
    /// The new <see cref="IEntityScope" /> for the <see cref="View" />, if changing.
    /// </summary>
    [Key(1)]
    public IEntityScope? EntityScope { get; }

    /// <summary>
    /// The new name for the <see cref="View" />, if changing.
    /// </summary>
    [Key(2)]
    public string? Name { get; }

    /// <summary>
    /// A flag indicating if <see cref="Predicate" /> was changed (regardless of whether values were added, removed, or changed).
    /// </summary>
    [Key(3)]
    public bool IsPredicateChanged { get; }

    /// <summary>
    /// A <see cref="IFormulaNode" /> tree indicating parameters that a user must assign to query the
    /// <see cref="View" />, if changing.
    /// </summary>
    [Key(4)]
    public IFormulaNode? Predicate { get; }

    /// <summary>
    /// A flag indicating if <see cref="Visibility" /> was changed (regardless of whether values were added, removed, or
    /// changed).
    /// </summary>
    [Key(5)]
    public bool IsVisibilityChanged { get; }

    /// <summary>
    /// If present, a <see cref="IFormulaNode" /> tree that must evaluate to true against the relevant
    /// <see cref="IEntity" />s  for the <see cref="View"/> to be presented to the user
    /// (<see langword="true" /> = always visible).
    /// </summary>
    [Key(6)]
    public IFormulaNode? Visibility { get; }

    /// <summary>
    /// <see cref="ViewParameterDefinition" />s to create in the order in which they would be evaluated being placed into
    /// the <see cref="View" />.
    /// </summary>
    [Key(7)]
    public IReadOnlyList<ViewParameterDefinition>? CreatedParameters { get; }

    /// <summary>
    /// <see cref="ViewParameterDefinition" />s to rename, keyed by the parameter identifier and
    /// valued by the new parameter name.
    /// </summary>
    [Key(8)]
    public IReadOnlyDictionary<Guid, string>? RenamedParameters { get; }

    /// <summary>
    /// <see cref="ViewParameterDefinition" />s to remove by their identifiers from the
    /// <see cref="View"/>.
    /// </summary>
    [Key(9)]
    public IReadOnlyList<Guid>? DeletedParameterIds { get; }

    /// <summary>
    /// <see cref="ViewColumnDefinition" />s to create in the order in which they should appear in the presented
    /// <see cref="View" />.
    /// </summary>
    [Key(10)]
    public IReadOnlyList<ViewColumnDefinition>? CreatedColumns { get; }

    /// <summary>
    /// <see cref="ViewColumnDefinition" />s to update in the presented
    /// <see cref="View"/>.
    /// </summary>
    [Key(11)]
    public IReadOnlyList<ViewColumnDefinition>? UpdatedColumns { get; }

    /// <summary>
    /// <see cref="ViewColumnDefinition" />s to delete in the presented
    /// <see cref="View" />.
    /// </summary>
    [Key(12)]
    public IReadOnlyList<Guid>? DeletedColumnIds { get; }

    /// <summary>
    /// Nullable flag indicating if View should have alerting on by default when it is first subscribed.
    /// </summary>
    [Key(13)]
    public bool? IsAlertingByDefault { get; }
}
