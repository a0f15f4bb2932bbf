/*
 * Keeps two observable lists of choices for one person: work items the person has no assignment
 * to, and the person's own assignments, each fed by a pager on a matching selection view.
 * InitializeAsync must run after construction to set the person and open the pagers. Until then,
 * or when no view matches a scope, that list stays empty. Each pager update is filtered, kept as
 * the latest entries and diffed into its list on the captured synchronization context.
 */
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using System.Collections.ObjectModel;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

internal sealed class FolioSubjectChoices : SyncDisposable, ISubjectChoices
{
	static readonly BuiltInEntityScope assignmentScope = new(BuiltInType.Assignment);
	static readonly BuiltInEntityScope workItemScope = new(BuiltInType.WorkItem);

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

	/// <summary>
	/// Choices for the person choosing, from the view manager's selection views of work items and
	/// assignments.
	/// </summary>
	public FolioSubjectChoices(IViewManager viewManager, IDynamoCore dynamoCore)
	{
		this.viewManager = viewManager;
		this.dynamoCore = dynamoCore;
		// Captured at construction, so list changes are sent to the constructing thread's context;
		// with none, Synchronize applies changes on whichever thread delivers them.
		synchronizationContext = SynchronizationContext.Current!;
		AssignmentChoices = new(assignmentChoices);
		WorkItemChoices = new(workItemChoices);
	}

	public async Task InitializeAsync(IDynamoPerson choosingPerson)
	{
		person = choosingPerson;
		// Views is searched only after the view manager finishes initializing.
		await viewManager.Initialization.ConfigureAwait(false);
		// Work items the person is not yet assigned to, and the person's assignments:
		workItemPager = await OpenSelectionPagerAsync(workItemScope).ConfigureAwait(false);
		// Assignments are checked only when the pager delivers entries, against what dynamoCore
		// holds at that moment.
		workItemEntriesObservation = workItemPager?.ObserveEntries(entries => Synchronize(workItemChoices, workItemEntries = [.. entries.Where(entry => dynamoCore.GetAssignmentIds(person.Id, entry.EntityId).Count == 0)]));
		assignmentPager = await OpenSelectionPagerAsync(assignmentScope).ConfigureAwait(false);
		// An entry stays only when dynamoCore finds its assignment and that assignment belongs to
		// the choosing person.
		assignmentEntriesObservation = assignmentPager?.ObserveEntries(entries => Synchronize(assignmentChoices, assignmentEntries = [.. entries.Where(entry => dynamoCore.TryGetAssignment(entry.EntityId)?.Person.Id == person.Id)]));
	}

	/// <summary>
	/// Opens a pager on the selection view of the scope, for the person choosing.
	/// </summary>
	async Task<IViewPerspectivePager?> OpenSelectionPagerAsync(IEntityScope scope) =>
		viewManager.Views.FirstOrDefault(view => view.Kind.IsT1 && view.Kind.AsT1.EntityScope.Equals(scope)) is { } view
			? await viewManager.OpenPagerAsync(view.Id, person!.Id, true, new(null, 0)).ConfigureAwait(false)
			: null;

	/// <summary>
	/// Brings the choices in step with the entries, adding new ones before removing departed ones.
	/// </summary>
	void Synchronize(ObservableRangeCollection<IViewEntry> choices, IReadOnlyList<IViewEntry> entries)
	{
		if (synchronizationContext is not null && SynchronizationContext.Current != synchronizationContext)
		{
			// Calls from other threads are posted to the captured context and return at once, so
			// the lists change only on that context.
			synchronizationContext.Post(_ => Synchronize(choices, entries), null);
			return;
		}
		// When no context is captured, one lock shared by both lists keeps diffs from
		// interleaving.
		using (gate.EnterScope())
		{
			// ToList fixes each difference before the list is changed, since Except reads choices
			// lazily. For example, choices [A, B] and entries [B, C] first add C, giving [A, B,
			// C], then remove A, leaving [B, C]. New entries go to the end, not into entry order.
			var addedChoices = entries.Except(choices).ToList();
			foreach (var addedChoice in addedChoices)
				choices.Add(addedChoice);
			var removedChoices = choices.Except(entries).ToList();
			foreach (var removedChoice in removedChoices)
				_ = choices.Remove(removedChoice);
		}
	}

	protected override bool Dispose(bool disposing)
	{
		if (disposing)
		{
			// Observations are ended before their pagers are disposed.
			workItemEntriesObservation?.Dispose();
			assignmentEntriesObservation?.Dispose();
			workItemPager?.Dispose();
			assignmentPager?.Dispose();
		}
		return true;
	}
}
