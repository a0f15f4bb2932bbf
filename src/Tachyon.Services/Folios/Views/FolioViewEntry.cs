/*
 * Builds and maintains one entity's row in a perspective pager: one observed cell for each column
 * display, or only for the first column when asked. Fill brings the cells in line with the
 * perspective's column displays under a lock. It keeps a cell whose display is unchanged, disposes
 * replaced and dropped cells, and gives a column with no display a null value and no cell. Each
 * cell's PropertyChanged handler copies its value into the dictionary exposed through Values.
 * Entries are equal when they have the same entity id and the same pager instance.
 */
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Epiforge.Extensions.Expressions.Observable.Query;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public partial class FolioViewEntry : SyncDisposable, IViewEntry, IEquatable<IViewEntry>, IEquatable<FolioViewEntry>
{
    /// <summary>
    /// Records the display each column's cell was built from, null included, so an unchanged
    /// display is not rebuilt.
    /// </summary>
    private readonly Dictionary<Guid, IRuntimeFormulaNode?> cellDisplays = [];
    private readonly ObservableDictionary<Guid, FolioViewEntryValue> cells = [];
    private readonly IObservableDictionaryQuery<Guid, FolioViewEntryValue> cellsQuery;
    private static readonly Expression<Func<Guid, FolioViewEntryValue, Guid>> selectCellKey = (id, v) => id;
    private static readonly Expression<Func<Guid, FolioViewEntryValue, IViewEntryValue>> selectCellValue = (id, v) => v.Value;
    private readonly IDynamoCore dynamoCore;
    private readonly IDynamoEntity entity;
    private readonly IExpressionObserver expressionObserver;
    /// <summary>
    /// Serializes Fill and Dispose; isDisposing, set under it, turns a Fill that comes after
    /// disposal into a no-op.
    /// </summary>
    private readonly Lock gate = new();
    private bool isDisposing;
    private readonly bool isFirstColumnOnly;
    private readonly IFolioViewPerspective perspective;
    private readonly IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives;

    /// <inheritdoc/>
    public Guid EntityId { get; }
    /// <inheritdoc/>
    public IViewPerspectivePager Pager { get; }
    /// <inheritdoc/>
    public IObservableDictionaryQuery<Guid, IViewEntryValue> Values { get; }

    /// <summary>
    /// The live values of the displays of the columns (or of only the first) for the entity.
    /// </summary>
    private readonly ObservableDictionary<Guid, IViewEntryValue> values = [];

    /// <summary>
    /// The entry of <paramref name="entity"/> in <paramref name="pager"/>; its values follow the graph and the
    /// perspective's columns until it is disposed.
    /// </summary>
    public FolioViewEntry(IFolioViewPerspective perspective, IViewPerspectivePager pager, IDynamoEntity entity, bool isFirstColumnOnly, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives, IDynamoCore dynamoCore, ILifetimeScope lifetimeScope)
    {
        this.perspective = perspective;
        this.entity = entity;
        this.isFirstColumnOnly = isFirstColumnOnly;
        this.selectionPerspectives = selectionPerspectives;
        this.dynamoCore = dynamoCore;
        expressionObserver = lifetimeScope.Resolve<IExpressionObserver>();
        EntityId = entity.Id;
        Pager = pager;
        cellsQuery = lifetimeScope.Resolve<ICollectionObserver>().ObserveReadOnlyDictionary<Guid, FolioViewEntryValue>(cells);
        Values = lifetimeScope.Resolve<ICollectionObserver>().ObserveReadOnlyDictionary<Guid, IViewEntryValue>(values);
        Fill();
    }

    /// <summary>
    /// Observes the display of each column for the entity.
    /// </summary>
    private void Fill()
    {
        using (gate.EnterScope())
        {
            if (isDisposing)
                return;
            // Materialized because it is walked twice, once to build cells and again to find
            // dropped columns; with isFirstColumnOnly and three columns, only the first pair is
            // kept.
            var displays = perspective.ColumnDisplays.Take(isFirstColumnOnly ? 1 : int.MaxValue).ToList();
            foreach (var (columnId, display) in displays)
            {
                // A display equal to the recorded one keeps its cell and value; a column seen for
                // the first time has no record and goes on to be built.
                if (cellDisplays.TryGetValue(columnId, out var previous) && Equals(previous, display))
                    continue;
                // The old cell leaves cells before it is disposed, and it is disposed only when it
                // was actually removed.
                if (cells.TryGetValue(columnId, out var replaced) && cells.Remove(columnId))
                    replaced.Dispose();
                cellDisplays[columnId] = display;
                // A column without a display gets the shared null value and no cell, while
                // cellDisplays still records null so the next pass skips it.
                if (display is null)
                {
                    values[columnId] = ViewEntryNullValue.Instance;
                    continue;
                }
                var cell = new FolioViewEntryValue(dynamoCore, expressionObserver, entity, display, perspective.FormulaExpressionBuildingOptions, selectionPerspectives);
                // The handler captures this cell and its column id, so the value in values follows
                // the cell's Value as it changes.
                cell.PropertyChanged += (_, _) => values[columnId] = cell.Value;
                cells[columnId] = cell;
                values[columnId] = cell.Value;
            }
            // The keys are copied with ToList because the loop removes from cellDisplays, which
            // cannot change while it is being enumerated.
            foreach (var columnId in cellDisplays.Keys.Where(columnId => !displays.Any(display => display.Key == columnId)).ToList())
            {
                cellDisplays.Remove(columnId);
                if (cells.TryGetValue(columnId, out var removed) && cells.Remove(columnId))
                    removed.Dispose();
                // Removing the value too makes Values drop the column.
                values.Remove(columnId);
            }
        }
    }

    protected override bool Dispose(bool disposing)
    {
        // Every cell and then both queries are disposed under the gate, so Fill cannot add cells
        // at the same time.
        if (disposing)
            using (gate.EnterScope())
            {
                isDisposing = true;
                foreach (var cell in cells.Values)
                    cell.Dispose();
                Values.Dispose();
                cellsQuery.Dispose();
            }
        return true;
    }

    public bool Equals(IViewEntry? other) => other is FolioViewEntry entry && Equals(entry);

    /// <summary>
    /// Equality is the entity id plus the same pager instance; GetHashCode combines the same two,
    /// so equal entries hash alike.
    /// </summary>
    public bool Equals(FolioViewEntry? other) => other is not null && EntityId == other.EntityId && ReferenceEquals(Pager, other.Pager);

    public override bool Equals(object? obj) => obj is FolioViewEntry entry && Equals(entry);

    public override int GetHashCode() => HashCode.Combine(EntityId, Pager);
}
