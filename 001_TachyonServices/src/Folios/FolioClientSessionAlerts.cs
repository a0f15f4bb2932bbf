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
    /// <summary>
    /// Compiled once and shared, so every instance observes the same display member of an entity
    /// without building a new expression tree.
    /// </summary>
    private static readonly Expression<Func<Tachyon.Services.Dynamo.IDynamoEntity, object>> entityDisplay = entity => entity.Display;
    private readonly IDynamoCore dynamoCore;
    private readonly IExpressionObserver expressionObserver;
    /// <summary>
    /// Guards held, isTerminated and the perspective maps, which raise and release can touch from
    /// different threads.
    /// </summary>
    private readonly Lock gate = new();
    /// <summary>
    /// Alerts raised while isHolding returns true wait here, in the order they were raised, instead
    /// of going to raise.
    /// </summary>
    private readonly List<ClientSessionAlertedEventArgs> held = [];
    private readonly Func<bool> isHolding;
    private bool isTerminated;
    private readonly ILogger<FolioClientSessionAlerts> logger;
    private readonly Dictionary<IFolioViewPerspective, TrackedPerspective> perspectives = [];
    private readonly Action<ClientSessionAlertedEventArgs> raise;
    /// <summary>
    /// Starts empty, not null, so lookups by scope work before any selection is known.
    /// </summary>
    private IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives = new Dictionary<IEntityScope, IFolioViewPerspective>();
    private readonly Dictionary<IPersonStatus, bool> statuses = [];
    private readonly SynchronizationContext synchronizationContext;

    private sealed class TrackedPerspective {
        public HashSet<Guid> EntityIds { get; }
        /// <summary>
        /// Settable because the handler is attached after the tracked entry exists and must be kept
        /// to detach it later.
        /// </summary>
        public NotifyCollectionChangedEventHandler Handler { get; set; }
        public IFolioViewPerspective Perspective { get; }
    }
}
