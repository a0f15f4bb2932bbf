/*
 * Stores a span of an assignment from Start to End, together with the trait values attached to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteTimeSlice
{
    [Key]
    public Guid Id { get; init; }

    public Guid AssignmentId { get; set; }

    [ForeignKey("AssignmentId")]
    public SqliteAssignment? Assignment { get; set; }

    public DateTimeOffset Start { get; set; }

    public DateTimeOffset End { get; set; }

    /// <summary>
    /// Trait values point back here through their ForTimeSliceId foreign key.
    /// </summary>
    [InverseProperty("ForTimeSlice")]
    public ICollection<SqliteTraitValue> TraitValues { get; } = new HashSet<SqliteTraitValue>();
}
