using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// One formula choice per person and kind; because Kind is set only on creation, switching formulas
/// means changing TimingFormulaId on the existing row.
/// </summary>
[Index(nameof(PersonId), nameof(Kind), IsUnique = true)]
public class SqlitePersonTimingFormula
{
    [Key]
    public long Id { get; private set; }

    public Guid PersonId { get; private set; }

    [ForeignKey("PersonId")]
    public SqlitePerson? Person { get; init; }

    public TimingFormulaKind Kind { get; init; }

    public Guid TimingFormulaId { get; set; }

    [ForeignKey("TimingFormulaId")]
    public SqliteTimingFormula? TimingFormula { get; set; }
}
