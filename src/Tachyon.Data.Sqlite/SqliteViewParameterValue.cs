using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// Each perspective holds at most one value per parameter; changing it sets Value on the existing
/// row.
/// </summary>
[Index(nameof(PerspectiveId), nameof(ParameterId), IsUnique = true)]
public class SqliteViewParameterValue
{
    [Key]
    public long Id { get; private set; }

    public Guid PerspectiveId { get; private set; }

    [ForeignKey("PerspectiveId")]
    public SqliteViewPerspective? Perspective { get; init; }

    public Guid ParameterId { get; private set; }

    [ForeignKey("ParameterId")]
    public SqliteViewParameter? Parameter { get; init; }

    public IViewEntryValue Value { get; set; } = null!;
}
