using Epiforge.Extensions.Components;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios
{
    /// <summary>
    /// Maintains the platform backing conventions for the list value traits of a Folio, keeping each list value
    /// trait's name and the names of its Views up to date.
    /// </summary>
    /// <remarks>
    /// Initializes the convention maintainer.
    /// </remarks>
    /// <param name="dynamoCore">The Dynamo core.</param>
    /// <param name="viewManager">The View Manager.</param>
    /// <param name="desk">The Desk of the Folio Desk instance this overseer serves.</param>
    public partial class FolioListValueTraitConventions(IDynamoCore dynamoCore, IViewManager viewManager, IDesk desk) : SyncDisposable, IListValueTraitConventions
    {

        #region Events

        /// <summary>
        /// Occurs when applying the conventions to a list value trait fails.
        /// </summary>
        public event EventHandler<ListValueTraitConventionsFaultedEventArgs>? Faulted;

        #endregion

        #region Fields

        readonly IDynamoCore dynamoCore = dynamoCore;
        /// <summary>
        /// Starts at the Desk id, the same marker the presence check compares against.
        /// </summary>
        readonly Guid fieldDisplayOrderTraitId = desk.Id;
        readonly Guid fieldNameTraitId = desk.Id;
        /// <summary>
        /// Tracks the current name of each list value trait, keyed by its trait id.
        /// </summary>
        readonly Dictionary<Guid, string> listValueTraitNames = [];
        readonly Guid selectionNameTraitId = desk.Id;
        readonly IViewManager viewManager = viewManager;
        /// <summary>
        /// Work is queued so that changes are handled one at a time; the trait id may be null for
        /// work tied to no single list value trait.
        /// </summary>
        readonly AsyncProducerConsumerQueue<(Guid? traitId, Func<Task> action)> workQueue = new();
        readonly Task workQueueProcessing;

        #endregion

        #region Properties

        /// <summary>
        /// Conventions count as present only once the field name trait id differs from the Desk id,
        /// which these fields start with as their "not yet resolved" marker.
        /// </summary>
        bool AreConventionsPresent => fieldNameTraitId != desk.Id;

        #endregion

    }
}
