/*
 * A named, typed parameter of a view, optionally tied to a trait through TraitId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

public class SqliteViewParameter
{
    [Key]
    public Guid Id { get; init; }

    public Guid ViewId { get; private set; }

    [ForeignKey("ViewId")]
    public SqliteView? View { get; init; }

    public string Name { get; set; } = null!;

    public DataType DataType { get; init; }

    /// <summary>
    /// TraitId is a plain nullable id with no navigation property or foreign key attribute here.
    /// </summary>
    public Guid? TraitId { get; init; }
}
