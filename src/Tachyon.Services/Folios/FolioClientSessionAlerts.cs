/*
 * Turns changes in a person's statuses and view perspectives into client session alerts.
 * TrackStatuses and TrackPerspectives subscribe to change events on the objects they are given and
 * unsubscribe from those no longer passed. A status raises an alert when its IsAlerting goes from
 * false to true. An alerting perspective raises one alert for each entity that newly appears in
 * it. Every alert goes through Raise, which queues it in held while isHolding returns true, and
 * otherwise logs it and posts the raise callback to the synchronization context; Release replays
 * the queue. One lock guards the queue, the tracked objects, the selection perspectives and the
 * terminated flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Threading;
using Epiforge.Extensions.Expressions.Observable;
using Microsoft.Extensions.Logging;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Statuses;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios;

/// <summary>
/// Raises a folio client session's alerts, holding them back while they are being gathered.
/// </summary>
internal sealed class FolioClientSessionAlerts {
    private readonly IDynamoCore dynamoCore;
    private readonly IExpressionObserver expressionObserver;
    private readonly Lock gate = new();
    private readonly List<ClientSessionAlertedEventArgs> held = [];
    /// <summary>
    /// Asked on each Raise, under the lock: true means the alert is queued instead of raised.
    /// </summary>
    private readonly Func<bool> isHolding;
    /// <summary>
    /// Set only by Terminate; from then on Raise, the tracking methods and the perspective handler
    /// all return early.
    /// </summary>
    private bool isTerminated;
    private readonly ILogger<FolioClientSessionAlerts> logger;
    /// <summary>
    /// Keeps each perspective's handler so the same delegate can later be removed from its
    /// Entities.
    /// </summary>
    private readonly Dictionary<IFolioViewPerspective, TrackedPerspective> perspectives = [];
    private readonly Action<ClientSessionAlertedEventArgs> raise;
    /// <summary>
    /// Replaced as a whole by SetSelectionPerspectives and passed to each FolioViewEntryValue that
    /// ValueOf builds.
    /// </summary>
    private IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives = new Dictionary<IEntityScope, IFolioViewPerspective>();
    /// <summary>
    /// Last seen IsAlerting of each tracked status, so that only a change from false to true
    /// raises.
    /// </summary>
    private readonly Dictionary<IPersonStatus, bool> statuses = [];
    /// <summary>
    /// The raise callback is posted here, so alert handlers run on this context and not on the
    /// thread that saw the change.
    /// </summary>
    private readonly SynchronizationContext synchronizationContext;

    public FolioClientSessionAlerts(IDynamoCore dynamoCore, IExpressionObserver expressionObserver, Func<bool> isHolding, ILogger<FolioClientSessionAlerts> logger, Action<ClientSessionAlertedEventArgs> raise, SynchronizationContext synchronizationContext) {
        this.dynamoCore = dynamoCore;
        this.expressionObserver = expressionObserver;
        this.isHolding = isHolding;
        this.logger = logger;
        this.raise = raise;
        this.synchronizationContext = synchronizationContext;
    }

    /// <summary>
    /// Raises the alerts held back while they were being gathered, in the order they were raised.
    /// </summary>
    public void Release() {
        List<ClientSessionAlertedEventArgs> released;
        lock (gate) {
            // The queue is copied and cleared under the lock, then replayed outside it, so Raise
            // gets each held alert once. If isHolding still returns true, Raise puts the alerts
            // back into held in the same order.
            released = [.. held];
            held.Clear();
        }
        foreach (var alert in released)
            Raise(alert);
    }

    /// <summary>
    /// Stops raising alerts.
    /// </summary>
    public void Terminate() {
        lock (gate) {
            isTerminated = true;
            // Once statuses is emptied, a late PropertyChanged finds no entry and is ignored.
            foreach (var status in statuses.Keys)
                status.PropertyChanged -= StatusPropertyChanged;
            statuses.Clear();
            foreach (var (perspective, tracked) in perspectives)
                ((INotifyCollectionChanged)perspective.Entities).CollectionChanged -= tracked.Handler;
            perspectives.Clear();
            // Held alerts are dropped, not raised; a later Release finds nothing.
            held.Clear();
        }
    }

    /// <summary>
    /// Takes the selection perspectives that label the entities of view alerts.
    /// </summary>
    public void SetSelectionPerspectives(IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives) {
        lock (gate)
            this.selectionPerspectives = selectionPerspectives;
    }

    /// <summary>
    /// Follows the person's view perspectives: an alerting one raises an alert for each entity that
    /// joins it.
    /// </summary>
    public void TrackPerspectives(IEnumerable<IFolioViewPerspective> viewPerspectives) {
        lock (gate) {
            if (isTerminated)
                return;
            // The set removes duplicates and gives fast membership checks for the removal and
            // addition passes.
            var tracking = viewPerspectives.ToHashSet();
            // ToList takes a snapshot of the pairs to drop, so perspectives can be changed inside
            // the loop.
            foreach (var (perspective, tracked) in perspectives.Where(pair => !tracking.Contains(pair.Key)).ToList()) {
                ((INotifyCollectionChanged)perspective.Entities).CollectionChanged -= tracked.Handler;
                perspectives.Remove(perspective);
            }
            foreach (var perspective in tracking.Where(perspective => !perspectives.ContainsKey(perspective))) {
                // TrackedPerspective starts from the entities already present, so only entities
                // that join later can alert.
                var tracked = new TrackedPerspective(perspective);
                // The handler is assigned after construction because it captures tracked. It
                // ignores the event details and compares the whole entity list again.
                tracked.Handler = (_, _) => PerspectiveEntitiesChanged(tracked);
                ((INotifyCollectionChanged)perspective.Entities).CollectionChanged += tracked.Handler;
                perspectives.Add(perspective, tracked);
            }
        }
    }

    /// <summary>
    /// Follows the person's statuses: a status raises an alert when it turns alerting.
    /// </summary>
    public void TrackStatuses(IReadOnlyList<IPersonStatus> personStatuses) {
        lock (gate) {
            if (isTerminated)
                return;
            // ToList takes a snapshot of the statuses to drop before the dictionary is changed.
            foreach (var status in statuses.Keys.Except(personStatuses).ToList()) {
                status.PropertyChanged -= StatusPropertyChanged;
                statuses.Remove(status);
            }
            foreach (var status in personStatuses.Where(status => !statuses.ContainsKey(status))) {
                // Storing the current IsAlerting means a status that is already alerting when
                // first tracked raises nothing until it drops and turns alerting again.
                statuses.Add(status, status.IsAlerting);
                status.PropertyChanged += StatusPropertyChanged;
            }
        }
    }

    private void PerspectiveEntitiesChanged(TrackedPerspective tracked) {
        List<IDynamoEntity> joined;
        lock (gate) {
            if (isTerminated)
                return;
            // Example: EntityIds is {A, B} and the entities are now B and C; joined is [C] and
            // EntityIds becomes {B, C}. Removals and reorders join nothing.
            var entities = tracked.Perspective.Entities.ToList();
            joined = [.. entities.Where(entity => !tracked.EntityIds.Contains(entity.Id))];
            // IDs are refreshed even when the perspective is not alerting, so entities that joined
            // in the meantime do not alert once it becomes alerting.
            tracked.EntityIds.Clear();
            tracked.EntityIds.UnionWith(entities.Select(entity => entity.Id));
            if (!tracked.Perspective.IsAlerting)
                return;
        }
        // Alerts are built and raised outside the lock, with each entity's value computed by
        // ValueOf.
        foreach (var entity in joined)
            Raise(new ClientSessionAlertedEventArgs { EntityId = entity.Id, Name = tracked.Perspective.View.Name, Raised = DateTimeOffset.Now, Source = ClientSessionAlertSource.View, Value = ValueOf(tracked.Perspective, entity), ViewId = tracked.Perspective.View.Id });
    }

    private void Raise(ClientSessionAlertedEventArgs alert) {
        lock (gate) {
            if (isTerminated)
                return;
            // isHolding is asked under the lock, so deciding to queue cannot interleave with
            // Release swapping out the queue.
            if (isHolding()) {
                held.Add(alert);
                return;
            }
        }
        logger.LogInformation("Alert from {Source} {Name}", alert.Source, alert.Name);
        // Logging happens on the current thread, but raise runs later on the synchronization
        // context.
        synchronizationContext.Post(_ => raise(alert), null);
    }

    private void StatusPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) {
        // A null or empty property name means any property may have changed, so it is handled like
        // an IsAlerting change.
        if (sender is not IPersonStatus status || e.PropertyName is not (nameof(IPersonStatus.IsAlerting) or null or ""))
            return;
        lock (gate) {
            // Example: with false stored and IsAlerting now true, true is stored and an alert is
            // raised. A change from true to false only stores false. Statuses that are not tracked
            // are ignored.
            if (!statuses.TryGetValue(status, out var wasAlerting) || wasAlerting == status.IsAlerting)
                return;
            statuses[status] = status.IsAlerting;
            if (!status.IsAlerting)
                return;
        }
        Raise(new ClientSessionAlertedEventArgs { Name = status.Status.Name, Raised = DateTimeOffset.Now, Source = ClientSessionAlertSource.Status, StatusId = status.Status.Id, Value = status.Value });
    }

    /// <summary>
    /// The entity as the perspective's first column shows it (labeled through the selection
    /// perspectives).
    /// </summary>
    private IViewEntryValue ValueOf(IFolioViewPerspective perspective, IDynamoEntity entity) {
        // With no first column display, the entity's value comes from FromObject.
        if (perspective.ColumnDisplays.FirstOrDefault().Value is not { } display)
            return FolioViewEntryValue.FromObject(entity);
        // The value object is disposed as soon as its value is read, so nothing stays subscribed
        // on behalf of the alert.
        using var value = new FolioViewEntryValue(dynamoCore, expressionObserver, entity, display, perspective.FormulaExpressionBuildingOptions, selectionPerspectives);
        return value.Value;
    }

    /// <summary>
    /// State for one perspective: the entity IDs seen at the last change, plus the handler that
    /// must be removed.
    /// </summary>
    private sealed class TrackedPerspective {
        public TrackedPerspective(IFolioViewPerspective perspective) {
            Perspective = perspective;
            EntityIds = [.. perspective.Entities.Select(entity => entity.Id)];
        }

        public HashSet<Guid> EntityIds { get; }
        public NotifyCollectionChangedEventHandler Handler { get; set; }
        public IFolioViewPerspective Perspective { get; }
    }
}
