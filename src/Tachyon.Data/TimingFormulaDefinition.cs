using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// The definition of a timing formula.
/// </summary>
[MessagePackObject]
public class TimingFormulaDefinition
{
	public TimingFormulaDefinition(Guid id, TimingFormulaKind kind, string name, IFormulaNode formula)
	{
		Id = id;
		Kind = kind;
		Name = name;
		Formula = formula;
	}

	/// <summary>
	/// The unique identifier.
	/// </summary>
	[Key(0)]
	public Guid Id { get; }

	/// <summary>
	/// The kind of timing formula.
	/// </summary>
	[Key(1)]
	public TimingFormulaKind Kind { get; }

	/// <summary>
	/// The unique human-readable name.
	/// </summary>
	[Key(2)]
	public string Name { get; }

	/// <summary>
	/// The Pyramid formula executed by this timing formula.
	/// </summary>
	[Key(3)]
	public IFormulaNode Formula { get; }
}
