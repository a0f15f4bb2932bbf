using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using System.Collections.ObjectModel;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// Keeps the work item and assignment choice lists in step with their pagers; pager callbacks are
/// posted to the captured synchronization context before touching the collections.
/// </summary>
internal sealed class FolioSubjectChoices : SyncDisposable, ISubjectChoices
{
	static readonly BuiltInEntityScope assignmentScope = BuiltInEntityScopes.BuiltInEntityScope(BuiltInEntityScope.Assignment);
	static readonly BuiltInEntityScope workItemScope = BuiltInEntityScopes.BuiltInEntityScope(BuiltInEntityScope.WorkItem);

	readonly ObservableRangeCollection<IViewEntry> assignmentChoices = [];
	IReadOnlyList<IViewEntry>? assignmentEntries;
	IDisposable? assignmentEntriesObservation;

	IViewPerspectivePager? assignmentPager;
	IDynamoEntityQuery? assignmentsQuery;
	IReadOnlySet<Guid>? assignedWorkItemIds;

	readonly IClientSession clientSession;
	readonly IDynamoCore dynamoCore;

	readonly Lock gate = new();

	IDynamoPerson? person;

	readonly SynchronizationContext synchronizationContext;
	readonly IViewManager viewManager;

	readonly ObservableRangeCollection<IViewEntry> workItemChoices = [];
	IReadOnlyList<IViewEntry>? workItemEntries;
	IDisposable? workItemEntriesObservation;
	IViewPerspectivePager? workItemPager;

	public ReadOnlyObservableCollection<IViewEntry> AssignmentChoices { get; }
	public ReadOnlyObservableCollection<IViewEntry> WorkItemChoices { get; }

	public async Task InitializeAsync(IDynamoPerson choosingPerson)
	{
		person = choosingPerson;

		// Give work items a timeframe-shaped query for openings:
		var query = await dynamoCore.CreateQueryAsync(workItemScope.Id).ConfigureAwait(false);
		await viewManager.StartOrUpdatePerspectiveAsync(Guid.NewGuid(), new EntityQueryViewPerspective(query)
		{
			CreateViewEntry = TimeframeViewEntry.Create,
			Owner = "Tachyon.Services.Folios",
			Title = "Work Items",
			UpdateSourceFilters = true,
			UpdateSourceSorts = true
		}).ConfigureAwait(false);
		// Selection changes arrive off the UI thread, so the diff against the choices is posted
		// rather than applied inline.
		workItemPager = await viewManager.OpenPagerAsync(TimeframeViewEntry.Name, $"{TimeframeViewEntry.Header}.Title", selected =>
			synchronizationContext.Post(_ =>
			{
				// Additions run before removals; entries are matched by identity, so a refreshed
				// entry for the same item is not duplicated.
				var addedChoices = selected.Except(workItemChoices, TimeframeViewEntry.IdentityEqualityComparer).ToList();
				foreach (var addedChoice in addedChoices)
					workItemChoices.Add(addedChoice);
				var removedChoices = workItemChoices.Except(selected, TimeframeViewEntry.IdentityEqualityComparer).ToList();
				foreach (var removedChoice in removedChoices)
					_ = workItemChoices.Remove(removedChoice);
			}, null)).ConfigureAwait(false);
		workItemEntries = workItemPager.Entries;
		// This observer edits the choices directly without posting, unlike the selection callback
		// above.
		workItemEntriesObservation = workItemEntries.Observe(workItemEntries =>
		{
			var addedItems = workItemEntries.Except(workItemChoices, TimeframeViewEntry.IdentityEqualityComparer).ToList();
			foreach (var addedItem in addedItems)
				workItemChoices.Add(addedItem);
			var removedItems = workItemChoices.Except(workItemEntries, TimeframeViewEntry.IdentityEqualityComparer).ToList();
			foreach (var removedItem in removedItems)
				_ = workItemChoices.Remove(removedItem);
		});
		// Seeds the list with entries already present when the pager opened, since the observer
		// only reports later changes.
		workItemChoices.AddRange(workItemEntries);

		// Give assignments a generic query, with a supplement for which work items are already taken:
		assignmentsQuery = await dynamoCore.CreateQueryAsync(assignmentScope.Id).ConfigureAwait(false);
		var assignedWorkItemIdsQuery = await dynamoCore.CreateQueryAsync(workItemScope.Id, false).ConfigureAwait(false);
		assignedWorkItemIdsQuery.Processor += (_, e) =>
		{
			// Collects the ids reached from each work item through the assignment relationship;
			// work items with no present value or a non-value result are dropped.
			assignedWorkItemIds = e.Entities.Select(workItem => assignmentsQuery!.Engine.GetPresentValue(a => ((IDynamoValueQuery<Guid?>)workItem.FromRelationship(a, assignmentScope.Id.ToString())).Singleton()).Match<Guid?>(id => id, _ => null, _ => null)).Where(id => id is not null).Select(id => id!.Value).ToHashSet();
			// The structure is passed through unchanged; this processor exists only to fill the
			// assigned id set.
			_ = e.SetOutput(e.Structure);
		};
		await viewManager.StartOrUpdatePerspectiveAsync(Guid.NewGuid(), new EntityQueryViewPerspective(assignmentsQuery)
		{
			Owner = "Tachyon.Services.Folios",
			Title = "Assignments",
			UpdateSourceFilters = true,
			UpdateSourceSorts = true
		}).ConfigureAwait(false);

		// Start off only showing unassigned work items:
		_ = await assignedWorkItemIdsQuery.LoadAsync().ConfigureAwait(false);
		// The set must be filled before the predicate below runs, because the predicate
		// dereferences it.
		_ = assignedWorkItemIdsQuery.Refresh();
		// Hides work items already in the assigned set, then unpauses the pager on the
		// synchronization context once it has updated.
		await PreparePagerAsync(() => _ = workItemPager!.SetVisibilityPredicate(entry => !assignedWorkItemIds!.Contains(entry.Id))).ConfigureAwait(false);

		// Show all assignments:
		assignmentPager = await OpenSelectionPagerAsync(assignmentScope).ConfigureAwait(false);
		assignmentEntries = assignmentPager.Entries;
		assignmentEntriesObservation = assignmentEntries.Observe(assignmentEntries =>
		{
			var addedItems = assignmentEntries.Except(assignmentChoices, EntityViewEntry.IdentityEqualityComparer).ToList();
			foreach (var addedItem in addedItems)
				assignmentChoices.Add(addedItem);
			var removedItems = assignmentChoices.Except(assignmentEntries, EntityViewEntry.IdentityEqualityComparer).ToList();
			foreach (var removedItem in removedItems)
				_ = assignmentChoices.Remove(removedItem);
		});
		assignmentChoices.AddRange(assignmentEntries);

		async Task PreparePagerAsync(Action? setup = null)
		{
			var pager = workItemPager!;
			setup?.Invoke();
			_ = await pager.WaitForUpdateAsync().ConfigureAwait(false);
			synchronizationContext.Post(_ => pager.IsPaused = false, null);
		}
	}

	/// <summary>
	/// Opens a selection pager for the scope and mirrors its selected ids into the assignment
	/// choices, touching only entries of that scope.
	/// </summary>
	async Task<IViewPerspectivePager> OpenSelectionPagerAsync(IEntityScope scope)
	{
		var view = await viewManager.GetOrAddViewAsync(EntitySelectionViewEntry.Name, EntitySelectionViewEntry.Create()).ConfigureAwait(false);
		return await viewManager.OpenPagerAsync(view.Id, perspective => synchronizationContext.Post(_ =>
		{
			// Selected ids without an entry of this scope become new entries; a null selection
			// counts as empty.
			var addedChoices = (from id in perspective.SelectedIds ?? []
								where !(from e in assignmentChoices.OfType<IEntityViewEntry>()
										where e.SubjectScope == scope
										select e.SubjectId).Contains(id)
								select new EntityViewEntry(id, scope.Id)).ToList();
			foreach (var addedChoice in addedChoices)
				assignmentChoices.Add(addedChoice);
			// Entries of this scope whose id is no longer selected are removed; entries of other
			// scopes are left alone.
			var removedChoices = (from e in assignmentChoices.OfType<IEntityViewEntry>()
								  where e.SubjectScope == scope
								  where !(from id in perspective.SelectedIds ?? []
										  select id).Contains(e.SubjectId)
								  select e).ToList();
			foreach (var removedChoice in removedChoices)
				_ = assignmentChoices.Remove(removedChoice);
		}, null)).WithOutput("scope", scope.Id.ToString()).ConfigureAwait(false);
	}
}
