/*
 * Maps domain objects to Entity Framework Core entity classes for the SQLite store. Actions and
 * patterns get a surrogate long key plus a unique index on their domain Guid, so each domain
 * object maps to at most one row. Assignments and dashboard tiles reach related entities through
 * Guid foreign-key properties paired with navigation properties. An assignment's time slices and
 * trait values are collections whose back-references are named by InverseProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Tachyon.Data.Sqlite;

[Index(nameof(ActionId), IsUnique = true)]
public class SqliteAction {
	long id;
	Guid actionId;
	string name;
	IEntityScope scope;
	ActionTarget target;
	IFormulaNode predicate;
	IReadOnlyList<ActionWrite> writes;

	public SqliteAction() {
	}

	/// <summary>
	/// Copies every field of the definition. ActionId has a private setter, so it is fixed here or
	/// by Entity Framework when loading, and the unique index rejects a second row for the same
	/// definition Id.
	/// </summary>
	public SqliteAction(ActionDefinition action) {
		ActionId = action.Id;
		Name = action.Name;
		Scope = action.Scope;
		Target = action.Target;
		Predicate = action.Predicate;
		Writes = action.Writes;
	}

	[Key]
	public long Id { get; private set; }
	public Guid ActionId { get; private set; }
	public string Name { get; set; }
	public IEntityScope Scope { get; set; }
	public ActionTarget Target { get; set; }
	public IFormulaNode Predicate { get; set; }
	public IReadOnlyList<ActionWrite> Writes { get; set; }
}

[Index(nameof(PatternId), IsUnique = true)]
public class SqliteActionPattern {
	long id;
	Guid patternId;
	ActionPattern pattern;

	public SqliteActionPattern() {
	}

	public SqliteActionPattern(ActionPattern pattern) {
		PatternId = pattern.Id;
		Pattern = pattern;
	}

	[Key]
	public long Id { get; private set; }
	public Guid PatternId { get; private set; }
	public ActionPattern Pattern { get; private set; }
}

public class SqliteAssignment {
	Guid id;

	Guid workItemId;
	SqliteWorkItem workItem;

	Guid personId;
	SqlitePerson person;

	/// <summary>
	/// Getter-only collections: the instance is never swapped out, and callers add or remove items
	/// on it instead.
	/// </summary>
	readonly ICollection<SqliteTimeSlice> timeSlices = [];

	readonly ICollection<SqliteTraitValue> traitValues = [];

	[Key]
	public Guid Id { get; set; }
	public Guid WorkItemId { get; init; }
	[ForeignKey(nameof(WorkItemId))]
	public SqliteWorkItem WorkItem { get; private set; }
	public Guid PersonId { get; init; }
	[ForeignKey(nameof(PersonId))]
	public SqlitePerson Person { get; private set; }
	[InverseProperty(nameof(SqliteTimeSlice.Assignment))]
	public ICollection<SqliteTimeSlice> TimeSlices => timeSlices;
	[InverseProperty(nameof(SqliteTraitValue.ForAssignment))]
	public ICollection<SqliteTraitValue> TraitValues => traitValues;
}

/// <summary>
/// Non-unique composite index, so lookups and sorts of a person's tiles by Order can use it; two
/// tiles may share an Order.
/// </summary>
[Index(nameof(PersonId), nameof(Order))]
public class SqliteDashboardTile {
	Guid id;

	Guid personId;
	SqlitePerson person;

	int order;

	/// <summary>
	/// Nullable key: a tile may have no status; the same holds for ViewId below.
	/// </summary>
	Guid? statusId;
	SqliteStatus status;

	Guid? viewId;
	SqliteView view;

	ChartDefinition chartDefinition;

	[Key]
	public Guid Id { get; init; }
	public Guid PersonId { get; private set; }
	[ForeignKey(nameof(PersonId))]
	public SqlitePerson Person { get; init; }
	public int Order { get; init; }
	public Guid? StatusId { get; private set; }
	[ForeignKey(nameof(StatusId))]
	public SqliteStatus Status { get; set; }
	public Guid? ViewId { get; private set; }
	[ForeignKey(nameof(ViewId))]
	public SqliteView View { get; set; }
	public ChartDefinition Chart { get; set; }
}
