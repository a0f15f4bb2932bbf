/*
 * Stores one Entity Framework Core row per person and status holding an IsAlerting flag, keyed by
 * a generated long Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// The unique index rejects a second row for the same person and status pair.
/// </summary>
[Index(nameof(PersonId), nameof(StatusId), IsUnique = true)]
public class SqlitePersonStatusAlerting
{
    [Key]
    public long Id { get; private set; }

    public Guid PersonId { get; private set; }

    [ForeignKey("PersonId")]
    public SqlitePerson? Person { get; set; }

    public Guid StatusId { get; private set; }

    [ForeignKey("StatusId")]
    public SqliteStatus? Status { get; set; }

    public bool IsAlerting { get; set; }
}
