/*
 * EF Core entity for a work item keyed by a Guid. It exposes two setter-less collections,
 * assignments and trait values, and InverseProperty ties each to the navigation on the dependent
 * type that points back here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Tachyon.Data.Sqlite;
public class SqliteWorkItem
{
    Guid id;
    readonly ICollection<SqliteAssignment> assignments = [];
    readonly ICollection<SqliteTraitValue> traitValues = [];
    [Key]
    public Guid Id { get; init; }
    [InverseProperty(nameof(SqliteAssignment.WorkItem))]
    public ICollection<SqliteAssignment> Assignments => assignments;
    [InverseProperty(nameof(SqliteTraitValue.ForWorkItem))]
    public ICollection<SqliteTraitValue> TraitValues => traitValues;
}
