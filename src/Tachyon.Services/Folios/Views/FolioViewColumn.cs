/*
 * Keeps one view column's name, its runtime display formula, that formula's dematerialized form
 * and the data type it checks to, and raises property-change events for them. ApplyAsync replaces
 * name and display together under two async locks, while UpdateAsync only passes the request to
 * the owning view. A loop started by the constructor swaps deleted entities out of the runtime
 * display under the display lock; the core's EntityDeleted event feeds it through a queue.
 * TerminateAsync closes the queue and waits for the loop to end, while Dispose unsubscribes and
 * closes it without waiting.
 */
using Autofac;
using Epiforge.Extensions.Components;
using Nito.AsyncEx;
using System.ComponentModel;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Views;

public class FolioViewColumn : SyncDisposable, IFolioViewColumn
{
    private static readonly PropertyChangedEventArgs displayDataTypePropertyChangedEventArgs = new(nameof(DisplayDataType));
    private static readonly PropertyChangingEventArgs displayDataTypePropertyChangingEventArgs = new(nameof(DisplayDataType));
    private static readonly PropertyChangedEventArgs displayPropertyChangedEventArgs = new(nameof(Display));
    private static readonly PropertyChangingEventArgs displayPropertyChangingEventArgs = new(nameof(Display));
    private static readonly PropertyChangedEventArgs runtimeDisplayPropertyChangedEventArgs = new(nameof(RuntimeDisplay));
    private static readonly PropertyChangingEventArgs runtimeDisplayPropertyChangingEventArgs = new(nameof(RuntimeDisplay));

    private readonly IDataStore dataStore;
    private IRuntimeFormulaNode? display;
    private DataType? displayDataType;
    private IFormulaNode? displayFormula;
    /// <summary>
    /// Guards the display, its dematerialized form and its data type; ApplyAsync takes it before
    /// nameLock, and the deletion loop takes it alone.
    /// </summary>
    private readonly AsyncLock displayLock = new();
    private readonly IDynamoCore dynamoCore;
    /// <summary>
    /// The EntityDeleted handler only enqueues here, so the thread raising the event never waits on
    /// displayLock.
    /// </summary>
    private readonly AsyncProducerConsumerQueue<IDynamoEntity> dynamoCoreEntityDeletedQueue;
    /// <summary>
    /// Set by the deletion loop's finally block when the loop ends; TerminateAsync awaits it.
    /// </summary>
    private readonly AsyncManualResetEvent dynamoCoreEntityDeletedQueueTerminated;
    private readonly IFormulaChecker formulaChecker;
    private readonly ILifetimeScope lifetimeScope;
    private static readonly PropertyChangedEventArgs namePropertyChangedEventArgs = new(nameof(Name));
    private static readonly PropertyChangingEventArgs namePropertyChangingEventArgs = new(nameof(Name));
    private string name;
    private readonly AsyncLock nameLock = new();
    private readonly IRuntimeFormulaTranscoder runtimeFormulaTranscoder;

    /// <inheritdoc/>
    public IFormulaNode? Display
    {
        get => displayFormula;
        private set => displayFormula = value;
    }
    /// <inheritdoc/>
    public DataType? DisplayDataType
    {
        get => displayDataType;
        private set => displayDataType = value;
    }
    /// <inheritdoc/>
    public Guid Id { get; }
    /// <inheritdoc/>
    public string Name
    {
        get => name;
        private set => name = value;
    }
    /// <inheritdoc/>
    public IRuntimeFormulaNode? RuntimeDisplay
    {
        get => display;
        private set => display = value;
    }
    /// <inheritdoc/>
    public IView View { get; }

    /// <inheritdoc/>
    public async Task ApplyAsync(string name, IRuntimeFormulaNode? runtimeDisplay)
    {
        // Holding both locks keeps a deletion swap from running between the comparison and the
        // assignments; display-then-name is the only order taken in this class.
        using (await displayLock.LockAsync().ConfigureAwait(false))
        using (await nameLock.LockAsync().ConfigureAwait(false))
        {
            // The tuple comparison checks the name by string value and the runtime display by
            // reference, so reapplying the same name and the same node object raises no events.
            if ((Name, RuntimeDisplay) != (name, runtimeDisplay))
            {
                // Every Changing event is raised before any field changes, so handlers still read
                // the old values.
                OnPropertyChanging(runtimeDisplayPropertyChangingEventArgs);
                OnPropertyChanging(displayPropertyChangingEventArgs);
                OnPropertyChanging(displayDataTypePropertyChangingEventArgs);
                OnPropertyChanging(namePropertyChangingEventArgs);
                RuntimeDisplay = runtimeDisplay;
                // The dematerialized formula and its data type both derive from the runtime
                // display, so a null display makes both null.
                Display = runtimeDisplay is null ? null : runtimeFormulaTranscoder.Dematerialize(runtimeDisplay);
                DisplayDataType = Display is null ? null : GetDataType(Display);
                Name = name;
                // Changed events follow only once all four fields are set, so a handler never sees
                // a new name beside an old display.
                OnPropertyChanged(runtimeDisplayPropertyChangedEventArgs);
                OnPropertyChanged(displayPropertyChangedEventArgs);
                OnPropertyChanged(displayDataTypePropertyChangedEventArgs);
                OnPropertyChanged(namePropertyChangedEventArgs);
            }
        }
    }

    private async Task ProcessDynamoCoreEntityDeletedQueueAsync()
    {
        try
        {
            // OutputAvailableAsync returns false once the queue is completed and empty, which ends
            // the loop after it drains.
            while (await dynamoCoreEntityDeletedQueue.OutputAvailableAsync().ConfigureAwait(false))
            {
                var entity = await dynamoCoreEntityDeletedQueue.DequeueAsync().ConfigureAwait(false);
                // TryReplaceEntity runs only when there is a runtime display, and comparing with
                // true covers the null case; on success both the runtime and the dematerialized
                // display are replaced, while the data type is left as it was and no property
                // events are raised.
                using (await displayLock.LockAsync().ConfigureAwait(false))
                    if (RuntimeDisplay?.TryReplaceEntity(entity, lifetimeScope, out var replaced) is true)
                        (RuntimeDisplay, Display) = (replaced, runtimeFormulaTranscoder.Dematerialize(replaced));
            }
        }
        finally
        {
            // The finally sets the event even when the loop ends by an exception, so
            // TerminateAsync does not wait on a loop that has stopped.
            dynamoCoreEntityDeletedQueueTerminated.Set();
        }
    }

    /// <inheritdoc/>
    public async ValueTask TerminateAsync()
    {
        // Completing the queue lets the loop finish what is already queued and then stop; the
        // await returns after that.
        dynamoCoreEntityDeletedQueue.CompleteAdding();
        await dynamoCoreEntityDeletedQueueTerminated.WaitAsync().ConfigureAwait(false);
    }

    /// <inheritdoc/>
    public Task<bool> UpdateAsync(string name, IFormulaNode? display) =>
        View.UpdateColumnAsync(Id, name, display);

    /// <summary>
    /// A column of <see cref="ViewColumnOptions.View"/>; an entity the display names is replaced in it once the entity
    /// is deleted.
    /// </summary>
    public FolioViewColumn(ViewColumnOptions options, IDataStore dataStore, IDynamoCore dynamoCore, IFormulaChecker formulaChecker, ILifetimeScope lifetimeScope, IRuntimeFormulaTranscoder runtimeFormulaTranscoder)
    {
        this.dataStore = dataStore;
        this.dynamoCore = dynamoCore;
        this.formulaChecker = formulaChecker;
        this.lifetimeScope = lifetimeScope;
        this.runtimeFormulaTranscoder = runtimeFormulaTranscoder;
        Id = options.Id;
        View = options.View;
        name = options.Name;
        display = options.Display;
        // GetDataType checks against View, so View has to be assigned before this point.
        displayFormula = runtimeFormulaTranscoder.Dematerialize(options.Display);
        displayDataType = GetDataType(displayFormula);
        dynamoCoreEntityDeletedQueue = new();
        dynamoCoreEntityDeletedQueueTerminated = new();
        // Deletions raised before the loop starts stay in the queue until it dequeues them.
        dynamoCore.EntityDeleted += DynamoCoreEntityDeleted;
        // The loop's task is discarded; its end is observed through
        // dynamoCoreEntityDeletedQueueTerminated.
        _ = ProcessDynamoCoreEntityDeletedQueueAsync();
    }

    void DynamoCoreEntityDeleted(object? sender, DynamoCoreEntityEventArgs e) =>
        dynamoCoreEntityDeletedQueue.Enqueue(e.Entity);

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unsubscribing first stops new deletions from being enqueued before the queue is
            // completed.
            dynamoCore.EntityDeleted -= DynamoCoreEntityDeleted;
            dynamoCoreEntityDeletedQueue.CompleteAdding();
        }
        return true;
    }

    /// <summary>
    /// The data type of what a display gives, checked against the view's parameters and the graph's traits; null
    /// when it does not check or gives no single data type.
    /// </summary>
    DataType? GetDataType(IFormulaNode formula)
    {
        // The check is made against this column's view and the core, not the formula alone; an
        // invalid check gives null.
        var check = formulaChecker.Check(formula, new FolioView.CheckingContext(View, dynamoCore));
        if (!check.IsValid)
            return null;
        // An entity result maps by its built-in type, and any built-in type not listed becomes
        // ListValue.
        if (check.ResultEntityType is BuiltInType entityType)
            return entityType switch
            {
                BuiltInType.Person => DataType.Person,
                BuiltInType.WorkItem => DataType.WorkItem,
                BuiltInType.Assignment => DataType.Assignment,
                BuiltInType.TimeSlice => DataType.TimeSlice,
                BuiltInType.Trait => DataType.Trait,
                _ => DataType.ListValue
            };
        // Otherwise the exact CLR result type decides: long gives Integer, but int, any unlisted
        // type or a null ResultType gives null.
        return check.ResultType switch
        {
            var type when type == typeof(bool) => DataType.Boolean,
            var type when type == typeof(DateTimeOffset) => DataType.DateTime,
            var type when type == typeof(double) => DataType.Float,
            var type when type == typeof(string) => DataType.SingleLineText,
            var type when type == typeof(Guid) => DataType.Id,
            var type when type == typeof(long) => DataType.Integer,
            var type when type == typeof(decimal) => DataType.Decimal,
            var type when type == typeof(TimeSpan) => DataType.TimeSpan,
            var type when type == typeof(DateTimeOffsetRange) => DataType.DateTimeRange,
            var type when type == typeof(DataType) => DataType.DataType,
            _ => null
        };
    }
}
