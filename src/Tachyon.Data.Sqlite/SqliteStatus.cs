/*
 * Holds a status as an entity row, created either empty or by copying the id, name, formula,
 * visibility and default alerting flag from a StatusDefinition.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteStatus
{
    public SqliteStatus()
    {
    }

    public SqliteStatus(StatusDefinition status)
    {
        Id = status.Id;
        Name = status.Name;
        Formula = status.Formula;
        // The null-forgiving operator only silences the compiler, so a null Visibility on the
        // definition is copied through as null.
        Visibility = status.Visibility!;
        IsAlertingByDefault = status.IsAlertingByDefault;
    }

    /// <summary>
    /// With a private setter, code outside this class can set the id only through the definition
    /// constructor.
    /// </summary>
    [Key]
    public Guid Id { get; private set; }

    public string Name { get; set; } = null!;

    public IFormulaNode Formula { get; set; } = null!;

    public IFormulaNode Visibility { get; set; } = null!;

    public bool IsAlertingByDefault { get; set; }

    /// <summary>
    /// Rows here are per-person overrides; IsAlertingByDefault applies where a person has no row
    /// for this status.
    /// </summary>
    [InverseProperty(nameof(SqlitePersonStatusAlerting.Status))]
    public ICollection<SqlitePersonStatusAlerting> PersonAlerting { get; } = new HashSet<SqlitePersonStatusAlerting>();
}
