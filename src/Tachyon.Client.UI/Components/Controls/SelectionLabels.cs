/*
 * Tracks the entries of a view perspective pager opened for a scope's selection and exposes their
 * count as Version, with change notification. Opening the pager waits for InitializeAsync: a
 * request made earlier is recorded and carried out when initialization runs.
 */
using Epiforge.Extensions.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public sealed class SelectionLabels : PropertyChangeNotifier, IDisposable
{
	readonly EntryValueBinderCache binders;
	readonly IClientSession clientSession;
	bool isDisposed;
	bool isInitialized;
	bool isOpeningPager;
	bool isPagerOpenRequested;
	IViewPerspectivePager? pager;
	readonly IEntityScope scope;
	int version;

	public IReadOnlyList<Guid> EntityIds { get; }

	/// <summary>Labels the entities of the scope, as the scope's selection view lists them.</summary>
	public SelectionLabels(IClientSession clientSession, IEntityScope scope, string? noun = null)
	{
		this.clientSession = clientSession;
		this.scope = scope;
		binders = new();
		EntityIds = [];
	}
	/// <summary>
	/// Holds the entry count. Setting it raises a property change notification through
	/// SetBackedProperty.
	/// </summary>
	public int Version { get => version; private set => SetBackedProperty(ref version, value); }

	public void Dispose()
	{
		isDisposed = true;
	}

	public async Task InitializeAsync()
	{
		if (isInitialized)
			return;
		isInitialized = true;
		if (isPagerOpenRequested && pager is null)
			await OpenPagerAsync();
	}

	async Task OpenPagerAsync()
	{
		// Only one open runs at a time, and none runs once a pager exists.
		if (isOpeningPager || pager is not null)
			return;
		isPagerOpenRequested = true;
		if (!isInitialized)
			return;
		isOpeningPager = true;
		try
		{
			var openedPager = await clientSession.OpenViewPerspectivePagerForSelectionAsync(scope);
			// If the object was disposed during the await, the opened pager is not kept.
			if (isDisposed || !isOpeningPager)
				return;
			if (openedPager is null)
				return;
			pager = openedPager;
			// Each change to the entries sets Version to the new count; for example, 12 entries
			// give Version 12 and notify listeners.
			pager.ObserveEntries(entries => Version = entries.Count);
			Version = pager.Entries.Count;
		}
		finally
		{
			isOpeningPager = false;
		}
	}
}
