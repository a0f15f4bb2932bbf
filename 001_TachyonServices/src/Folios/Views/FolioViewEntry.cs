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
    /// Runtime display formula per column id, kept beside the observable cells keyed by the same
    /// id.
    /// </summary>
    private readonly Dictionary<Guid, IRuntimeFormulaNode?> cellDisplays = [];
    private readonly ObservableDictionary<Guid, FolioViewEntryValue> cells = [];
    private readonly IObservableDictionaryQuery<Guid, FolioViewEntryValue> cellsQuery;
    /// <summary>
    /// Key and value selectors for projecting cells into the public Values query of column id to
    /// entry value.
    /// </summary>
    private static readonly Expression<Func<Guid, FolioViewEntryValue, Guid>> selectCellKey = (id, v) => id;
    private static readonly Expression<Func<Guid, FolioViewEntryValue, IViewEntryValue>> selectCellValue = (id, v) => v.Value;
    private readonly IDynamoCore dynamoCore;
    private readonly IDynamoEntity entity;
    private readonly IExpressionObserver expressionObserver;
    /// <summary>
    /// Guards mutable state such as isDisposing; being a Lock, it is held synchronously and never
    /// across an await.
    /// </summary>
    private readonly Lock gate = new();
    /// <summary>
    /// Set during disposal so work that arrives while tearing down can tell it should stop.
    /// </summary>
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
}
