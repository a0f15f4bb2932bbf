/*
 * Stores one value of a trait for one entity, with nullable foreign keys naming the kind of entity
 * it belongs to.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Tachyon;
using Tachyon.Data;

namespace Tachyon.Data.Sqlite;

/// <summary>
/// The unique index lets each trait hold one value per entity id.
/// </summary>
[Index(nameof(OfTraitId), nameof(ForEntityId), IsUnique = true)]
public class SqliteTraitValue
{
    [Key]
    public long Id { get; private set; }

    public Guid OfTraitId { get; init; }

    /// <summary>
    /// No attribute names the key here, so it pairs with OfTraitId by Entity Framework Core naming
    /// convention and with SqliteTrait.Values through InverseProperty.
    /// </summary>
    public SqliteTrait? OfTrait { get; private set; }

    /// <summary>
    /// ForEntityId is not nullable, unlike the typed For...Id keys below.
    /// </summary>
    public Guid ForEntityId { get; set; }

    public Guid? ForTraitId { get; set; }

    [ForeignKey("ForTraitId")]
    public SqliteTrait? ForTrait { get; set; }

    public Guid? ForListValueId { get; set; }

    [ForeignKey("ForListValueId")]
    public SqliteListValue? ForListValue { get; set; }

    public Guid? ForPersonId { get; set; }

    [ForeignKey("ForPersonId")]
    public SqlitePerson? ForPerson { get; set; }

    public Guid? ForWorkItemId { get; set; }

    [ForeignKey("ForWorkItemId")]
    public SqliteWorkItem? ForWorkItem { get; set; }

    public Guid? ForAssignmentId { get; set; }

    [ForeignKey("ForAssignmentId")]
    public SqliteAssignment? ForAssignment { get; set; }

    public Guid? ForTimeSliceId { get; set; }

    [ForeignKey("ForTimeSliceId")]
    public SqliteTimeSlice? ForTimeSlice { get; set; }

    public ITraitValue Value { get; set; } = null!;

    public Guid? GuidValue { get; set; }
}
