/*
 * A named column of a view, holding its Display formula and the perspective columns that use it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteViewColumn
{
    [Key]
    public Guid Id { get; init; }

    /// <summary>
    /// ViewId has a private setter and View is init-only, so outside code can't move a column to
    /// another view.
    /// </summary>
    public Guid ViewId { get; private set; }

    [ForeignKey("ViewId")]
    public SqliteView? View { get; init; }

    public string Name { get; set; } = null!;

    public IFormulaNode Display { get; set; } = null!;

    [InverseProperty(nameof(SqliteViewPerspectiveColumn.Column))]
    public ICollection<SqliteViewPerspectiveColumn> PerspectiveColumns { get; } = new HashSet<SqliteViewPerspectiveColumn>();
}
