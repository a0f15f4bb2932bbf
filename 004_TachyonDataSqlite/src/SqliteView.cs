using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteView
{
    [Key]
    public Guid Id { get; private set; }

    /// <summary>
    /// ViewDomain and IsSystem have private setters, so they are fixed once the view is created.
    /// </summary>
    public IViewDomain ViewDomain { get; private set; } = null!;

    public bool IsSystem { get; private set; }

    public string Name { get; set; } = null!;

    public IFormulaNode Predicate { get; set; } = null!;

    public IFormulaNode Visibility { get; set; } = null!;

    /// <summary>
    /// Per-person overrides are SqlitePersonViewAlerting rows; this flag applies to people without
    /// one.
    /// </summary>
    public bool IsAlertingByDefault { get; set; }

    [InverseProperty(nameof(SqliteViewColumn.View))]
    public ICollection<SqliteViewColumn> Columns { get; } = new HashSet<SqliteViewColumn>();

    [InverseProperty(nameof(SqliteViewParameter.View))]
    public ICollection<SqliteViewParameter> Parameters { get; } = new HashSet<SqliteViewParameter>();
}
