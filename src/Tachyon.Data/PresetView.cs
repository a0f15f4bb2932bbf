namespace Tachyon.Data;

/// <summary>
/// A saved system view.
/// </summary>
public sealed record PresetSystemView
{
	/// <summary>
	/// The unique identifier of this view.
	/// </summary>
	public required Guid Id { get; init; }

	/// <summary>
	/// The name of this view.
	/// </summary>
	public required string Name { get; init; }

	/// <summary>
	/// The trait subject of this view.
	/// </summary>
	public ITraitSubject? TraitSubject { get; init; }

	/// <summary>
	/// The entity scope of this view.
	/// </summary>
	public IEntityScope? EntityScope { get; init; }

	/// <summary>
	/// The formula of the rows included in this view.
	/// </summary>
	public IFormulaNode? Predicate { get; init; }

	/// <summary>
	/// Determines whether Assignments of inactive persons are included in this view.
	/// </summary>
	public bool IsActiveAssignments { get; init; }

	/// <summary>
	/// The formula used to order the rows of this view.
	/// </summary>
	public IFormulaNode? Ordering { get; init; }

	/// <summary>
	/// Determines whether the rows of this view are ordered in descending order.
	/// </summary>
	public bool OrderingDescending { get; init; }

	/// <summary>
	/// The formula which determines whether this view is visible to users.
	/// </summary>
	public IFormulaNode? Visibility { get; init; }

	/// <summary>
	/// The columns of this view.
	/// </summary>
	public IReadOnlyList<PresetViewColumn>? Columns { get; init; }

	/// <summary>
	/// The order, defined by the unique identifier, of the columns 
	/// when this view is presented to the user.
	/// </summary>
	public IReadOnlyList<Guid>? ColumnOrder { get; init; }
}



/// <summary>
/// A column of a view.
/// </summary>
public sealed record PresetViewColumn
{
	/// <summary>
	/// The unique identifier.
	/// </summary>
	public required Guid Id { get; init; }

	/// <summary>
	/// The name of the column.
	/// </summary>
	public required string Name { get; init; }

	/// <summary>
	/// The formula used to display the values for this column.
	/// </summary>
	public required IFormulaNode Display { get; init; }
}



/// <summary>
/// A preset user view.
/// </summary>
public sealed record PresetUserView
{
	/// <summary>
	/// The unique identifier.
	/// </summary>
	public required Guid Id { get; init; }

	/// <summary>
	/// The name of the view.
	/// </summary>
	public required string Name { get; init; }

	/// <summary>
	/// The entity scope for this view.
	/// </summary>
	public required IEntityScope EntityScope { get; init; }

	/// <summary>
	/// The predicate used to filter the rows of this view.
	/// </summary>
	public IFormulaNode? Predicate { get; init; }

	/// <summary>
	/// The formula used to order the rows of this view.
	/// </summary>
	public IFormulaNode? Ordering { get; init; }

	/// <summary>
	/// Determines whether the rows are ordered in descending order.
	/// </summary>
	public bool OrderingDescending { get; init; }

	/// <summary>
	/// The formula used to determine whether this view is visible to users.
	/// </summary>
	public IFormulaNode? Visibility { get; init; }

	/// <summary>
	/// Determines whether the views defined by this filter 
	/// should be shown to users by default when alerts of this type occur.
	/// </summary>
	public bool IsAlertingByDefault { get; init; }

	/// <summary>
	/// The introduced parameters of this view.
	/// </summary>
	public IReadOnlyList<PresetViewParameter>? Parameters { get; init; }

	/// <summary>
	/// The columns of this view.
	/// </summary>
	public IReadOnlyList<PresetViewColumn>? Columns { get; init; }

	/// <summary>
	/// The order, defined by the unique identifier, of the columns 
	/// when this view is presented to the user.
	/// </summary>
	public IReadOnlyList<Guid>? ColumnOrder { get; init; }
}



/// <summary>
/// A preset introduced parameter for views
/// </summary>
public sealed record PresetViewParameter
{
	/// <summary>
	/// The unique identifier.
	/// </summary>
	public required System.Guid Id { get; init; }

	/// <summary>
	/// The name of the parameter.
	/// </summary>
	public required string Name { get; init; }

	/// <summary>
	/// The unique identifier of the trait defining the constraints of this parameter.
	/// </summary>
	public Guid? TraitId { get; init; }

	/// <summary>
	/// The type of the parameter.
	/// </summary>
	public required DataType DataType { get; init; }
}
