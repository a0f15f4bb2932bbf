/*
 * Defines a view with a name, a domain, Predicate and Visibility formula trees, an alerting
 * default, and its columns and parameters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteView
{
    [Key]
    public Guid Id { get; init; }

    /// <summary>
    /// ViewDomain and IsSystem are init-only, so they are fixed once the view is created.
    /// </summary>
    public IViewDomain ViewDomain { get; init; } = null!;

    public bool IsSystem { get; init; }

    public string Name { get; set; } = null!;

    public IFormulaNode Predicate { get; set; } = null!;

    public IFormulaNode Visibility { get; set; } = null!;

    /// <summary>
    /// IsAlertingByDefault is stored on the view itself, while SqlitePersonViewAlerting rows hold a
    /// flag per person.
    /// </summary>
    public bool IsAlertingByDefault { get; set; }

    /// <summary>
    /// Columns and Parameters are filled by rows whose ViewId names this view.
    /// </summary>
    [InverseProperty(nameof(SqliteViewColumn.View))]
    public ICollection<SqliteViewColumn> Columns { get; } = new HashSet<SqliteViewColumn>();

    [InverseProperty(nameof(SqliteViewParameter.View))]
    public ICollection<SqliteViewParameter> Parameters { get; } = new HashSet<SqliteViewParameter>();
}
