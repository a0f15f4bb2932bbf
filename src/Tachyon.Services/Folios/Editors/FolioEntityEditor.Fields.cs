/*
 * Keeps the editor's fields in two observable collections, one for intrinsic fields and one for
 * trait fields, each exposed read-only; the trait fields go through a client list mirror. Fields
 * joins both for the state and commit logic. AcceptCreatedTraitAsync queues a fresh trait-field
 * synchronization when a child editor commits a new trait.
 */
using System.Collections.ObjectModel;
using Epiforge.Extensions.Collections.ObjectModel;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

partial class FolioEntityEditor
{
	readonly ObservableRangeCollection<IEntityEditorField> intrinsicFields;
	readonly ReadOnlyObservableCollection<IEntityEditorField> intrinsicFieldsReadOnly;
	readonly ObservableRangeCollection<IEntityEditorField> traitFields;
	readonly ClientListMirror<IEntityEditorField> traitFieldsMirror;
	readonly ReadOnlyObservableCollection<IEntityEditorField> traitFieldsReadOnly;

	/// <inheritdoc/>
	public ReadOnlyObservableCollection<IEntityEditorField> IntrinsicFields => intrinsicFieldsReadOnly;
	/// <inheritdoc/>
	public ReadOnlyObservableCollection<IEntityEditorField> TraitFields => traitFieldsReadOnly;
	/// <summary>
	/// Intrinsic fields come before trait fields, and only FolioEntityEditorField instances are
	/// included.
	/// </summary>
	IEnumerable<FolioEntityEditorField> Fields => intrinsicFields.Concat(traitFields).OfType<FolioEntityEditorField>();

	Task AcceptCreatedTraitAsync(Guid traitId)
	{
		using (gate.EnterScope())
		{
			if (IsDisposed || IsCommitted)
				return Task.CompletedTask;
			createdTraitIds.Add(traitId);
			pendingTraitEntries = latestTraitEntries;
			// ContinueWith chains this run after the previous one whatever that one's outcome, so
			// synchronizations never overlap. Unwrap makes the returned task end when the run
			// itself ends.
			traitFieldsSynchronization = traitFieldsSynchronization.ContinueWith(_ => SynchronizeTraitFieldsAsync(), TaskScheduler.Default).Unwrap();
			return traitFieldsSynchronization;
		}
	}
}
