using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Channels;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

/// <summary>A <see cref="ChartData" /> projection over an <see cref="IFolioViewPerspective" /> that publishes a new state as the perspective changes.</summary>
/// <remarks>
///     The classification — the series, category, and subcategory keys and the cell observations — is maintained incrementally: changed members are marked
///     dirty and reclassified, and the categories, series, and cells are cached as groups keyed by their distinct values. The measures are maintained by
///     per-group accumulators. Changes are queued and drained in order on the synchronization context current when <c>OpenAsync</c> was called.
/// </remarks>
public sealed partial class FolioChart : SyncDisposable, IChart
{
    #region Nested Types

    /// <summary>
    /// Each transition record carries a batch of entities so that one queued item covers a whole
    /// collection change, keeping order with other transitions.
    /// </summary>
    private sealed record EntitiesAdded
    {
        /// <summary>Gets the added entities, which are in scope.</summary>
        public required IReadOnlyList<IDynamoEntity> Entities { get; init; }
    }

    private sealed record EntitiesRemoved
    {
        /// <summary>Gets the removed entities, which were in scope.</summary>
        public required IReadOnlyList<IDynamoEntity> Entities { get; init; }
    }

    /// <summary>
    /// A reset replaces the whole membership; the listed entities are the complete new in-scope
    /// set, not a delta.
    /// </summary>
    private sealed record EntitiesReset
    {
        /// <summary>Gets the new entities, which are in scope.</summary>
        public required IReadOnlyList<IDynamoEntity> Entities { get; init; }
    }

    /// <summary>
    ///     A group in the classification — a category, a series, a cell, or the whole perspective — with the statistics aggregated over its members.
    /// </summary>
    private sealed class Group
    {
        private ChartGroup? chartGroup;
        private IReadOnlyList<IViewEntryValue>? subvalues;
        private IViewEntryValue? value;

        public long Count { get; private set; }

        public decimal ExactSum { get; private set; }

        /// <summary>
        /// Set when a member joins, leaves or changes, so the group's values and totals are
        /// recomputed on the next drain instead of on every change.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Once a sum overflows, the exact statistics for the group no longer hold and the group
        /// reports the overflow rather than a wrong total.
        /// </summary>
        public bool IsOverflowed { get; private set; }

        public string Key { get; }

        /// <summary>
        /// Counts only members with a numeric reading, so Measured can be less than Count when some
        /// members have no value.
        /// </summary>
        public long Measured { get; private set; }

        public HashSet<Member> Members { get; }

        public IReadOnlyList<IViewEntryValue>? Subvalues { get => subvalues; set => subvalues = value; }

        public IViewEntryValue? Total { get; set; }

        public IViewEntryValue? Value { get => this.value; set => this.value = value; }

        public Group(string key)
        {
            Key = key;
            Members = [];
        }
    }

    /// <summary>
    ///     A per-entity observation: the membership, the classification keys and values the chart reads out here, together with the change handler subscribed
    ///     to the entity.
    /// </summary>
    private sealed class Member
    {
        private IReadOnlyList<IViewEntryValue>? categorySubvalues;
        private IViewEntryValue? categoryValue;
        private IViewEntryValue? seriesValue;

        public string CategoryKey { get; set; } = "";

        public IReadOnlyList<IViewEntryValue>? CategorySubvalues { get => categorySubvalues; set => categorySubvalues = value; }

        public IViewEntryValue? CategoryValue { get => categoryValue; set => categoryValue = value; }

        public IDynamoEntity Entity { get; }

        /// <summary>
        /// Kept so the exact handler subscribed to the entity can be unsubscribed when the member
        /// is removed.
        /// </summary>
        public PropertyChangedEventHandler? Handler { get; set; }

        /// <summary>
        /// Tracks whether this member has already been added to its groups' counts, so adding or
        /// removing it twice does not double-count.
        /// </summary>
        public bool IsCounted { get; set; }

        /// <summary>
        /// An excluded member stays observed, keeping its change handler, but contributes to no
        /// group.
        /// </summary>
        public bool IsExcluded { get; set; }

        public Measurement Measurement { get; set; }

        public FolioViewEntryValue[] Observations { get; }

        public string SeriesKey { get; set; } = "";

        public IViewEntryValue? SeriesValue { get => seriesValue; set => seriesValue = value; }

        public Member(IDynamoEntity entity, FolioViewEntryValue[] observations)
        {
            Entity = entity;
            Observations = observations;
        }
    }

    /// <summary>An entity's numeric reading, with an exact view alongside the approximate one.</summary>
    private readonly record struct Measurement
    {
        public bool HasValue { get; init; }

        /// <summary>
        /// The exact reading is kept beside the double so sums of decimal values do not pick up
        /// floating-point rounding.
        /// </summary>
        public decimal Exact { get; init; }

        public double Approximate { get; init; }

        public ViewEntryValueType Type { get; init; }
    }

    /// <summary>The kind of a numeric measure.</summary>
    private enum MeasureKind
    {
        Integer = 0,
        Float = 1,
        Decimal = 2,
        TimeSpan = 3
    }

    /// <summary>The running state of one key's accumulator, of the winning numeric kind.</summary>
    private struct Accumulator
    {
        private long count;
        private List<double>? doubles;
        private double doubleMaximum;
        private double doubleMinimum;
        private double doubleSum;
        private List<decimal>? exacts;
        private decimal exactMaximum;
        private decimal exactMinimum;
        private decimal exactSum;
        /// <summary>
        /// A captured overflow is kept rather than thrown, so later reads can report it and the
        /// accumulator stays usable.
        /// </summary>
        private OverflowException? overflow;
        private long measured;
    }

    #endregion Nested Types

    #region Fields

    /// <summary>
    /// Role indexes used to pick a column's part in the chart; the four roles take distinct values
    /// from zero to three.
    /// </summary>
    private const int categoryRole = 0;

    private const string folded = "o";

    private const int measureRole = 2;

    private const int seriesRole = 1;

    private const int subcategoryRole = 3;

    /// <summary>
    /// A shared sentinel enqueued on the change channel to signal a column change, distinguished
    /// from entity transitions by reference.
    /// </summary>
    private static readonly object columnsChanged = new();

    /// <summary>
    /// Cached event arguments so each publish of Data raises its notifications without allocating.
    /// </summary>
    private static readonly PropertyChangedEventArgs dataPropertyChangedEventArgs = new(nameof(Data));

    private static readonly PropertyChangingEventArgs dataPropertyChangingEventArgs = new(nameof(Data));
    /// <summary>
    /// The whole-perspective group, aggregating every in-scope member regardless of category or
    /// series.
    /// </summary>
    private readonly Group all;
    private readonly Dictionary<string, Group> categoryGroups = new();
    /// <summary>
    /// Cells are keyed by category and series together; a null series key stands for a chart
    /// without a series role.
    /// </summary>
    private readonly Dictionary<(string Category, string? Series), Group> cellGroups = new();

    /// <summary>
    ///     Entity-state transitions are enqueued by the perspective's change handlers — on whatever thread made the change — and drained in order on the
    ///     synchronization context.
    /// </summary>
    private readonly Channel<object> changes = Channel.CreateUnbounded<object>(new UnboundedChannelOptions { SingleReader = true });

    private readonly IFolioViewColumn[] columns;
    private readonly CultureInfo culture;
    private ChartData? data;
    /// <summary>
    /// Members whose classification keys or observations changed since the last drain; they are
    /// reclassified as a batch rather than one change at a time.
    /// </summary>
    private readonly HashSet<Member> dirty = [];
    private readonly IDynamoCore dynamoCore;
    private readonly NotifyCollectionChangedEventHandler entitiesCollectionChangedHandler;
    private readonly IExpressionObserver expressionObserver;
    private readonly DayOfWeek firstDayOfWeek;
    private readonly Lock gate = new();
    private ChartInvalidity invalidity;
    private bool isReleased;
    /// <summary>
    /// Set when group membership changed without the totals being recomputed, so the next publish
    /// recomputes them first.
    /// </summary>
    private bool isTotalingStale;

    /// <summary>The last measure kind evaluated.</summary>
    private MeasureKind? lastKind;

    /// <summary>
    /// Kept to compare with the next state, so an unchanged state is not published again.
    /// </summary>
    private ChartData? lastPublished;
    private readonly ILogger<FolioChart> logger;
    private readonly Dictionary<IDynamoEntity, Member> members = [];
    private List<Group>? naturalCategories;
    private readonly IComparer<Group> naturalComparer;
    private List<Group>? naturalSeries;
    private readonly IRuntimeFormulaNode[] observedDisplays;
    /// <summary>
    /// Continuations run asynchronously so that completing the open signal never runs awaiting code
    /// inline under the caller's stack.
    /// </summary>
    private readonly TaskCompletionSource opened = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly IFolioViewPerspective perspective;
    private readonly int roles;
    private readonly IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives;
    private readonly Dictionary<string, Group> seriesGroups = new();
    private readonly SynchronizationContext synchronizationContext;
    private readonly TimeZoneInfo timeZone;

    #endregion Fields

    #region Instance Properties

    /// <summary>The published snapshot; read any time after <c>OpenAsync</c> returns.</summary>
    public ChartData? Data { get => data; private set => data = value; }

    /// <summary>The definition this chart was built from.</summary>
    public ChartDefinition Definition { get; }

    /// <summary>The in-scope set; the perspective is released when it is disposed.</summary>
    public IViewPerspective Perspective { get; }

    /// <summary>Whether a count serves as the winning measure.</summary>
    private bool IsCountingValues { get; }

    #endregion Instance Properties
}
