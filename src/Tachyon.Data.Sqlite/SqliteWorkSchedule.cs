/*
 * Stores one WorkSchedule per person. PersonId is nullable, and SQLite treats NULLs as distinct in
 * a unique index, so any number of rows may have no person.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Tachyon.Data.Sqlite;
[Index(nameof(PersonId), IsUnique = true)]
public class SqliteWorkSchedule
{
    long id;
    Guid? personId;
    SqlitePerson person;
    WorkSchedule schedule;
    [Key]
    public long Id { get; private set; }
    public Guid? PersonId { get; private set; }
    [ForeignKey(nameof(PersonId))]
    public SqlitePerson? Person { get; init; }
    public WorkSchedule Schedule { get => schedule; set => schedule = value; }
}
