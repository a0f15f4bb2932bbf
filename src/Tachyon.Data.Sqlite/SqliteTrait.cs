/*
 * Defines a trait by its data type and subject, with its list values and the value rows linked to
 * it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteTrait
{
    [Key]
    public Guid Id { get; init; }

    public DataType DataType { get; init; }

    public ITraitSubject Subject { get; init; } = null!;

    [InverseProperty(nameof(SqliteListValue.Trait))]
    public ICollection<SqliteListValue> ListValues { get; } = new HashSet<SqliteListValue>();

    /// <summary>
    /// Values are rows that hold a value of this trait, linked by their OfTraitId.
    /// </summary>
    [InverseProperty(nameof(SqliteTraitValue.OfTrait))]
    public ICollection<SqliteTraitValue> Values { get; } = new HashSet<SqliteTraitValue>();

    /// <summary>
    /// TraitValues are rows that attach values to this trait itself, linked by their ForTraitId.
    /// </summary>
    [InverseProperty(nameof(SqliteTraitValue.ForTrait))]
    public ICollection<SqliteTraitValue> TraitValues { get; } = new HashSet<SqliteTraitValue>();
}
