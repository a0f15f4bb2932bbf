using Epiforge.Extensions.Components;
using System.Collections.Concurrent;
using Tachyon.Data;
using Tachyon.Models;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public sealed record TimeframeSubject
{
    /// <summary>
    /// Both scopes are built once and shared; Scope only chooses between them.
    /// </summary>
    static readonly IEntityScope assignmentScope = EntityScope.From<IAssignmentEntityView<IAssignmentEntity<ISubject>, ISubject>>(x => x.Subject);
    static readonly IEntityScope workItemScope = EntityScope.From<IWorkItemEntityView>(x => x.WorkItem);

    /// <summary>
    /// A subject is a work item unless set otherwise.
    /// </summary>
    public bool IsWorkItem { get; init; } = true;

    public Guid Id { get; init; }

    public IEntityScope Scope => IsWorkItem ? workItemScope : assignmentScope;
}

/// <summary>
/// Access goes through the gate lock; the dictionaries and palette are shared state.
/// </summary>
public sealed class TimeframeSubjectCatalog : SyncDisposable
{
    static readonly IReadOnlyList<string> colors;
    Dictionary<Guid, IViewEntry>? assignmentEntries;
    readonly EntryValueBinderCache binders;
    readonly ISubjectChoices choices;
    readonly Dictionary<TimeframeSubject, int> colorIndices = [];
    readonly Lock gate = new();
    readonly List<TimeframeSubject> palette = [];
    int version;
    int versionCounter;
    Dictionary<Guid, IViewEntry>? workItemEntries;

    public IReadOnlyList<TimeframeSubject> Palette => palette;

    /// <summary>
    /// The version is exposed for script to tell when color indices have changed.
    /// </summary>
    public int Version
    {
        get => version;
        private set => version = value;
    }
}
