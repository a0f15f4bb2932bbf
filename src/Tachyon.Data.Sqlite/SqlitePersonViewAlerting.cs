/*
 * Keeps a per-person, per-view IsAlerting flag as an Entity Framework Core row with a generated
 * long key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// The unique index allows only one row per person and view pair, so a change to the flag goes
/// through IsAlerting on that row.
/// </summary>
[Index(nameof(PersonId), nameof(ViewId), IsUnique = true)]
public class SqlitePersonViewAlerting
{
    [Key]
    public long Id { get; private set; }

    public Guid PersonId { get; private set; }

    [ForeignKey("PersonId")]
    public SqlitePerson? Person { get; set; }

    public Guid ViewId { get; private set; }

    [ForeignKey("ViewId")]
    public SqliteView? View { get; set; }

    public bool IsAlerting { get; set; }
}
