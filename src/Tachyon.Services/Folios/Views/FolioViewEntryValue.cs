/*
 * Computes and tracks one cell's value by building a display formula into an expression, observing
 * it for one entity and turning each result into a view entry value. When the result is an entity,
 * Label starts a second observation of the first column of the selection perspective for that
 * entity's scope and uses its text as the label. Both observations report to
 * ObservationPropertyChanged, which re-evaluates and raises Value change events only when the type
 * or content differs. The gate guards the label fields, which are reset whenever a different
 * entity is given.
 */
using System.ComponentModel;
using Epiforge.Extensions.Components;
using Epiforge.Extensions.Expressions.Observable;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Views;

public sealed class FolioViewEntryValue : SyncDisposable
{
    private readonly IDynamoCore dynamoCore;
    private readonly IExpressionObserver expressionObserver;
    /// <summary>
    /// Guards label, labeled and the other label fields; ReleaseLabel is called only with it held.
    /// </summary>
    private readonly Lock gate = new();
    private IObservableExpression<IDynamoEntity, object?>? label;
    private IRuntimeFormulaNode? labelDisplay;
    private IDynamoEntity? labeled;
    private IFolioViewPerspective? labelingPerspective;
    private readonly IObservableExpression<IDynamoEntity, object?> observation;
    private readonly IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives;
    private IViewEntryValue value;

    public IViewEntryValue Value
    {
        get => this.value;
        private set => this.value = value;
    }

    /// <summary>
    /// Observes <paramref name="display"/> for <paramref name="entity"/>, following the graph; an entity the display
    /// gives is labeled by the first column of the selection perspective of its scope, when there is one.
    /// </summary>
    public FolioViewEntryValue(IDynamoCore dynamoCore, IExpressionObserver expressionObserver, IDynamoEntity entity, IRuntimeFormulaNode display, FormulaExpressionBuildingOptions options, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives)
    {
        this.dynamoCore = dynamoCore;
        this.expressionObserver = expressionObserver;
        this.selectionPerspectives = selectionPerspectives;
        Entity = entity;
        // The handler is attached before the first evaluation, and that first Evaluate may itself
        // start a label observation.
        observation = expressionObserver.Observe(display.BuildExpression(options), entity)!;
        observation.PropertyChanged += ObservationPropertyChanged;
        value = Evaluate();
    }

    /// <summary>
    /// The entity whose value this is.
    /// </summary>
    public IDynamoEntity Entity { get; }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            // Detaching first means this observation triggers no further re-evaluation once
            // disposal starts.
            observation.PropertyChanged -= ObservationPropertyChanged;
            observation.Dispose();
            using (gate.EnterScope())
                ReleaseLabel();
        }
        return true;
    }

    IViewEntryValue Evaluate()
    {
        // A fault takes precedence over any result and shows its message. An entity result gets
        // its id and a label. Anything else goes through FromObject, which checks null first,
        // passes an existing entry value through, widens int to a long value and falls back to the
        // result's ToString.
        var (fault, result) = observation.Evaluation;
        if (fault is not null)
            return new ViewEntryFaultValue(fault.Message);
        if (result is IDynamoEntity entity)
            return new ViewEntryEntityValue(entity.Id, Label(entity));
        return FromObject(result);
    }

    /// <summary>
    /// The view entry value of a value a formula gives (an entity is given by its id).
    /// </summary>
    public static IViewEntryValue FromObject(object? result) => result switch
    {
        null => ViewEntryNullValue.Instance,
        IViewEntryValue entryValue => entryValue,
        string text => new ViewEntryStringValue(text),
        bool boolean => new ViewEntryBooleanValue(boolean),
        int integer => new ViewEntryLongValue(integer),
        long integer => new ViewEntryLongValue(integer),
        double number => new ViewEntryDoubleValue(number),
        decimal number => new ViewEntryDecimalValue(number),
        DateTimeOffset dateTime => new ViewEntryDateTimeValue(dateTime),
        DateTimeOffsetRange range => new ViewEntryDateTimeRangeValue(range),
        TimeSpan duration => new ViewEntryTimeSpanValue(duration),
        Guid id => new ViewEntryGuidValue(id),
        DataType dataType => new ViewEntryDataTypeValue(dataType),
        IDynamoEntity entity => new ViewEntryEntityValue(entity.Id, entity.Id.ToString()),
        _ => new ViewEntryStringValue(result.ToString() ?? string.Empty)
    };

    /// <summary>
    /// The scope an entity belongs to: its built-in type, or the list values of its trait.
    /// </summary>
    public static IEntityScope ScopeOf(IDynamoEntity entity) => entity switch
    {
        IDynamoListValue listValue => new TraitEntityScope(listValue.Trait.Id),
        IDynamoPerson => new BuiltInEntityScope(BuiltInType.Person),
        IDynamoWorkItem => new BuiltInEntityScope(BuiltInType.WorkItem),
        IDynamoAssignment => new BuiltInEntityScope(BuiltInType.Assignment),
        IDynamoTimeSlice => new BuiltInEntityScope(BuiltInType.TimeSlice),
        _ => new BuiltInEntityScope(BuiltInType.Trait)
    };

    /// <summary>
    /// The label of an entity: the first column of the selection perspective of its scope, followed while the same
    /// entity is given, or its id when there is no such perspective.
    /// </summary>
    string Label(IDynamoEntity entity)
    {
        using (gate.EnterScope())
        {
            // The label observation is kept while the same entity keeps being given; a different
            // entity releases it first, so at most one label is observed at a time.
            if (!Equals(labeled, entity))
            {
                ReleaseLabel();
                labeled = entity;
                // ScopeOf checks for a list value before any built-in type, so a list value is
                // labeled by its trait's selection perspective. With no perspective, or when its
                // first column has no runtime display, no label is observed.
                if (selectionPerspectives.TryGetValue(ScopeOf(entity), out var perspective) && perspective.OrderedColumns.FirstOrDefault() is IFolioViewColumn { RuntimeDisplay: { } display })
                {
                    labelingPerspective = perspective;
                    labelDisplay = display;
                    label = expressionObserver.Observe(display.BuildExpression(perspective.FormulaExpressionBuildingOptions), entity)!;
                    // Label changes feed the same handler, so a change in the labeled entity's
                    // first column updates this cell's value.
                    label.PropertyChanged += ObservationPropertyChanged;
                }
            }
            // A label counts only when it has no fault and a non-null result; a label observation
            // that faults or gives null leaves the entity id string as the label.
            return label?.Evaluation is (null, { } text) ? FromObject(text).AsObject?.ToString() ?? entity.Id.ToString() : entity.Id.ToString();
        }
    }

    void ObservationPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        var next = Evaluate();
        // An evaluation with the same type and an equal object is dropped, so a long 5
        // re-evaluated to 5 raises nothing.
        if (next.Type == value.Type && Equals(next.AsObject, value.AsObject))
            return;
        // Changed is raised only after the assignment, so a handler such as FolioViewEntry's reads
        // the new Value.
        OnPropertyChanging(nameof(Value));
        Value = next;
        OnPropertyChanged(nameof(Value));
    }

    void ReleaseLabel()
    {
        // Detaches before disposing, then clears all four label fields so the next Label call
        // starts a fresh observation.
        if (label is not null)
        {
            label.PropertyChanged -= ObservationPropertyChanged;
            label.Dispose();
        }
        (label, labelDisplay, labeled, labelingPerspective) = (null, null, null, null);
    }
}
