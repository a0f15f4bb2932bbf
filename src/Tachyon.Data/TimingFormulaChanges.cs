using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Describes changes to timing formulas and default timing formula assignments.
/// </summary>
[MessagePackObject]
public class TimingFormulaChanges
{
	public TimingFormulaChanges(IReadOnlyList<TimingFormulaDefinition>? createdFormulas, IReadOnlyList<TimingFormulaDefinition>? updatedFormulas, IReadOnlyList<Guid>? deletedFormulaIds, IReadOnlyDictionary<TimingFormulaKind, Guid>? defaultFormulaIds)
	{
		CreatedFormulas = createdFormulas;
		UpdatedFormulas = updatedFormulas;
		DeletedFormulaIds = deletedFormulaIds;
		DefaultFormulaIds = defaultFormulaIds;
	}

	/// <summary>
	/// Timing formulas created by this change.
	/// </summary>
	[Key(0)]
	public IReadOnlyList<TimingFormulaDefinition>? CreatedFormulas { get; }

	/// <summary>
	/// Changes to existing timing formulas.
	/// </summary>
	[Key(1)]
	public IReadOnlyList<TimingFormulaDefinition>? UpdatedFormulas { get; }

	/// <summary>
	/// Unique identifiers of existing timing formulas to delete.
	/// </summary>
	[Key(2)]
	public IReadOnlyList<Guid>? DeletedFormulaIds { get; }

	/// <summary>
	/// Unique identifiers of timing formulas to designate as defaults, by kind.
	/// </summary>
	[Key(3)]
	public IReadOnlyDictionary<TimingFormulaKind, Guid>? DefaultFormulaIds { get; }
}
