/*
 * EF Core entities holding one person's saved settings for a view: a chart, an ordering formula
 * with a descending flag, and an ordered set of chosen view columns. Each
 * SqliteViewPerspectiveColumn row links one perspective to one SqliteViewColumn and carries its
 * position.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Tachyon.Data.Sqlite;
/// <summary>
/// The unique index over the view and person pair makes the database reject a second perspective
/// for the same person on the same view.
/// </summary>
[Index(nameof(ViewId), nameof(PersonId), IsUnique = true)]
public class SqliteViewPerspective
{
    Guid id;
    Guid viewId;
    SqliteView view;
    Guid personId;
    ChartDefinition chart;
    IFormulaNode orderingFormula;
    /// <summary>
    /// Created empty and never replaced, so EF Core fills this instance through the setter-less
    /// Columns property.
    /// </summary>
    readonly ICollection<SqliteViewPerspectiveColumn> columns = [];
    bool orderingDescending;
    [Key]
    public Guid Id { get; init; }
    public Guid ViewId { get; private set; }
    [ForeignKey(nameof(ViewId))]
    public SqliteView View { get; init; } = null!;
    public Guid PersonId { get; init; }
    public ChartDefinition Chart { get => chart; set => chart = value; }
    public IFormulaNode OrderingFormula { get => orderingFormula; set => orderingFormula = value; }
    public bool OrderingDescending { get => orderingDescending; set => orderingDescending = value; }
    [InverseProperty(nameof(SqliteViewPerspectiveColumn.Perspective))]
    public ICollection<SqliteViewPerspectiveColumn> Columns => columns;
}
public class SqliteViewPerspectiveColumn
{
    long id;
    Guid perspectiveId;
    SqliteViewPerspective perspective;
    Guid columnId;
    SqliteViewColumn column;
    int order;
    [Key]
    public long Id { get; private set; }
    /// <summary>
    /// The private setter leaves this key to EF Core, which fills it from the Perspective
    /// navigation when the row is saved or loaded.
    /// </summary>
    public Guid PerspectiveId { get; private set; }
    [ForeignKey(nameof(PerspectiveId))]
    public SqliteViewPerspective Perspective { get; init; } = null!;
    public Guid ColumnId { get; private set; }
    [ForeignKey(nameof(ColumnId))]
    public SqliteViewColumn Column { get; init; } = null!;
    /// <summary>
    /// Sets the column's position within the perspective; nothing here checks that positions are
    /// unique or contiguous.
    /// </summary>
    public int Order { get => order; set => order = value; }
}
