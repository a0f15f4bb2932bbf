/*
 * Persisted form of a timing formula definition, with the person choices that use it reachable
 * through PersonChoices.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteTimingFormula
{
    public SqliteTimingFormula()
    {
    }

    /// <summary>
    /// Copies the definition's Id, Kind, Name and Formula, since Id and Kind cannot be set outside
    /// the class.
    /// </summary>
    public SqliteTimingFormula(TimingFormulaDefinition timingFormula)
    {
        Id = timingFormula.Id;
        Kind = timingFormula.Kind;
        Name = timingFormula.Name;
        Formula = timingFormula.Formula;
    }

    [Key]
    public Guid Id { get; private set; }

    public TimingFormulaKind Kind { get; private set; }

    public string Name { get; set; } = null!;

    public IFormulaNode Formula { get; set; } = null!;

    /// <summary>
    /// Holds the person choices whose TimingFormulaId points at this row.
    /// </summary>
    [InverseProperty(nameof(SqlitePersonTimingFormula.TimingFormula))]
    public ICollection<SqlitePersonTimingFormula> PersonChoices { get; } = new HashSet<SqlitePersonTimingFormula>();
}
