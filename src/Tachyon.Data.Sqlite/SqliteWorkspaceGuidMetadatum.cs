/*
 * Maps each workspace metadata key, the primary key, to a single Guid value.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace Tachyon.Data.Sqlite;
public class SqliteWorkspaceGuidMetadatum
{
    WorkspaceMetadatumKey key;
    Guid value;
    [Key]
    public WorkspaceMetadatumKey Key { get; init; }
    /// <summary>
    /// The setter's implicit value parameter shadows the field, so "this." is needed to assign the
    /// field.
    /// </summary>
    public Guid Value { get => this.value; set => this.value = value; }
}
