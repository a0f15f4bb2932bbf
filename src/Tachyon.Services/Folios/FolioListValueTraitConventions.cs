using Epiforge.Extensions.Components;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Tachyon.Data;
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
    /// <param name="options">The ids of the traits that hold the conventions.</param>
    public partial class FolioListValueTraitConventions : SyncDisposable, IListValueTraitConventions
    {
        public FolioListValueTraitConventions(IDynamoCore dynamoCore, IViewManager viewManager, ListValueTraitConventionsOptions options)
        {
            this.dynamoCore = dynamoCore;
            this.viewManager = viewManager;
            fieldDisplayOrderTraitId = options.FieldDisplayOrderTraitId;
            fieldNameTraitId = options.FieldNameTraitId;
            selectionNameTraitId = options.SelectionNameTraitId;
            dynamoCore.TraitValueCreated += TraitValueChanged;
            dynamoCore.TraitValueUpdated += TraitValueChanged;
            ((INotifyCollectionChanged)viewManager.Views).CollectionChanged += ViewsChanged;
            workQueueProcessing = Task.Run(ProcessWorkQueueAsync);
            workQueue.Enqueue((null, RenameAllAsync));
        }

        #region Events

        /// <summary>
        /// Occurs when applying the conventions to a list value trait fails.
        /// </summary>
        public event EventHandler<ListValueTraitConventionsFaultedEventArgs>? Faulted;

        #endregion

        #region Fields

        readonly IDynamoCore dynamoCore;
        readonly Guid fieldDisplayOrderTraitId;
        readonly Guid fieldNameTraitId;
        /// <summary>
        /// Tracks the current name of each list value trait, keyed by its trait id.
        /// </summary>
        readonly Dictionary<Guid, string> listValueTraitNames = [];
        readonly Guid selectionNameTraitId;
        readonly IViewManager viewManager;
        /// <summary>
        /// Work is queued so that changes are handled one at a time; the trait id may be null for
        /// work tied to no single list value trait.
        /// </summary>
        readonly AsyncProducerConsumerQueue<(Guid? traitId, Func<Task> action)> workQueue = new();
        readonly Task workQueueProcessing;

        #endregion

        #region Properties

        /// <summary>
        /// Conventions count as present only once the workspace has the field name trait.
        /// </summary>
        bool AreConventionsPresent => dynamoCore.TryGetTrait(fieldNameTraitId) is not null;

        #endregion

        #region Methods

        protected override bool Dispose(bool disposing)
        {
            if (disposing)
            {
                dynamoCore.TraitValueCreated -= TraitValueChanged;
                dynamoCore.TraitValueUpdated -= TraitValueChanged;
                ((INotifyCollectionChanged)viewManager.Views).CollectionChanged -= ViewsChanged;
                workQueue.CompleteAdding();
            }
            return true;
        }

        /// <summary>
        /// The name of a list value trait: its selection name, or else its field name.
        /// </summary>
        string? GetName(IDynamoTrait trait)
        {
            foreach (var nameTraitId in new[] { selectionNameTraitId, fieldNameTraitId })
                if (dynamoCore.TryGetTrait(nameTraitId) is { } nameTrait)
                {
                    using var query = dynamoCore.QueryTraitValue(trait, nameTrait);
                    if (query.Value is string { Length: > 0 } name)
                        return name;
                }
            return null;
        }

        async Task ProcessWorkQueueAsync()
        {
            while (await workQueue.OutputAvailableAsync().ConfigureAwait(false))
            {
                var (traitId, action) = await workQueue.DequeueAsync().ConfigureAwait(false);
                try
                {
                    await action().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Faulted?.Invoke(this, new ListValueTraitConventionsFaultedEventArgs { Exception = ex, ListValueTraitId = traitId });
                }
            }
        }

        async Task RenameAllAsync()
        {
            if (!AreConventionsPresent)
                return;
            using var traits = await dynamoCore.QueryEntitiesAsync(new BuiltInEntityScope(BuiltInType.Trait)).ConfigureAwait(false);
            foreach (var trait in traits.OfType<IDynamoTrait>().Where(trait => trait.DataType is DataType.ListValue).ToList())
                await RenameViewsAsync(trait).ConfigureAwait(false);
        }

        /// <summary>
        /// Names the views of a list value trait's values after the trait: its values view takes the trait's name, its traits
        /// view "&lt;name&gt; traits". The name counts as applied once both views have it.
        /// </summary>
        async Task RenameViewsAsync(IDynamoTrait trait)
        {
            if (GetName(trait) is not { } name || (listValueTraitNames.TryGetValue(trait.Id, out var known) && known == name))
                return;
            await viewManager.Initialization.ConfigureAwait(false);
            var views = viewManager.Views.Select(view => (view, name: view.Kind.Value switch
            {
                SelectionViewKind { EntityScope: TraitEntityScope scope } when scope.TraitId == trait.Id => name,
                TraitSubjectViewKind { TraitSubject: TraitTraitSubject subject } when subject.TraitId == trait.Id => $"{name} traits",
                _ => null
            })).Where(named => named.name is not null).ToList();
            foreach (var (view, viewName) in views)
            {
                await view.Initialization.ConfigureAwait(false);
                if (view.Name != viewName)
                    await viewManager.UpdateViewAsync(view.Id, viewName!, view.Predicate, view.Visibility).ConfigureAwait(false);
            }
            if (views.Count == 2)
                listValueTraitNames[trait.Id] = name;
        }

        public async ValueTask TerminateAsync()
        {
            ((INotifyCollectionChanged)viewManager.Views).CollectionChanged -= ViewsChanged;
            workQueue.CompleteAdding();
            await workQueueProcessing.ConfigureAwait(false);
        }

        void TraitValueChanged(object? sender, DynamoCoreTraitValueEventArgs e)
        {
            // A list value trait's selection or field name changed: its views follow.
            if (e.TraitValue.Entity is IDynamoTrait { DataType: DataType.ListValue } trait && (e.TraitValue.Trait.Id == fieldNameTraitId || e.TraitValue.Trait.Id == selectionNameTraitId))
                workQueue.Enqueue((trait.Id, () => RenameViewsAsync(trait)));
        }

        void ViewsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // A list value trait's views are made after the trait: they take its name once they are in.
            if (e.NewItems?.OfType<IView>().Any(view => view.Kind.Value is SelectionViewKind { EntityScope: TraitEntityScope } or TraitSubjectViewKind { TraitSubject: TraitTraitSubject }) is true)
                workQueue.Enqueue((null, RenameAllAsync));
        }

        #endregion

    }
}
