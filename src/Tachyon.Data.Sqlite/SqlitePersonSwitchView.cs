/*
 * Records which view a person is switched to, as one row per person linking PersonId to ViewId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

[Index(nameof(PersonId), IsUnique = true)]
public class SqlitePersonSwitchView
{
    [Key]
    public long Id { get; private set; }

    public Guid PersonId { get; private set; }

    [ForeignKey("PersonId")]
    public SqlitePerson? Person { get; set; }

    /// <summary>
    /// Only ViewId is publicly settable, and the unique PersonId index allows one row per person,
    /// so a new choice changes this field.
    /// </summary>
    public Guid ViewId { get; set; }

    [ForeignKey("ViewId")]
    public SqliteView? View { get; set; }
}
