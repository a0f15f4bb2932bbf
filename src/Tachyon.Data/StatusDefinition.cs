using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// The definition of a defined Status of an Assignment.
/// </summary>
[MessagePackObject]
public class StatusDefinition
{
	public StatusDefinition(Guid id, string name, IFormulaNode formula, IFormulaNode? visibility, bool isAlertingByDefault)
	{
		Id = id;
		Name = name;
		Formula = formula;
		Visibility = visibility;
		IsAlertingByDefault = isAlertingByDefault;
	}

	/// <summary>
	/// The unique identifier.
	/// </summary>
	[Key(0)]
	public Guid Id { get; }

	/// <summary>
	/// The unique human-readable name.
	/// </summary>
	[Key(1)]
	public string Name { get; }

	/// <summary>
	/// The boolean formula used to determine whether this status applies to an assignment.
	/// </summary>
	[Key(2)]
	public IFormulaNode Formula { get; }

	/// <summary>
	/// The boolean formula used to determine whether this defined status is visible.
	/// </summary>
	[Key(3)]
	public IFormulaNode? Visibility { get; }

	/// <summary>
	/// Determines whether alerts should appear in the alert feeds for users with this status.
	/// </summary>
	[Key(4)]
	public bool IsAlertingByDefault { get; }
}
