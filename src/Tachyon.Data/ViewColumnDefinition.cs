using MessagePack;

namespace Tachyon.Data;

/// <summary>
/// Specification of a column to show in presentation of a <see cref="View" />.
/// </summary>
[MessagePackObject]
public class ViewColumnDefinition
{
    /// <param name="id">Column identifier.</param>
    /// <param name="name">Name of related <see cref="ViewParameterDefinition" />.</param>
    /// <param name="display">
    /// Formula evaluated against either <see cref="WorkItem" />, <see cref="Person" />, or
    /// <see cref="TimeSlice" />, to present as view body.
    /// </param>
    public ViewColumnDefinition(Guid id, string name, IFormulaNode display)
    {
        // Name and display formula are stored without any check. The id is what change sets use to
        // match a column for update or deletion.
        Id = id;
        Name = name;
        Display = display;
    }

    /// <summary>
    /// Column identifier.
    /// </summary>
    [Key(0)]
    public Guid Id { get; }

    /// <summary>
    /// Name of related <see cref="ViewParameterDefinition" />.
    /// </summary>
    [Key(1)]
    public string Name { get; }

    /// <summary>
    /// Formula evaluated against either <see cref="WorkItem" />, <see cref="Person" />, or <see cref="TimeSlice" />, to
    /// present as view body.
    /// </summary>
    [Key(2)]
    public IFormulaNode Display { get; }
}
