/*
 * TimeframeSubject names a subject by entity id and by whether it is a work item or an assignment.
 * As a record it compares by value, which lets it key the color table. TimeframeSubjectCatalog
 * indexes the assignment and work-item choices by entity id. It rebuilds both indexes under a lock
 * whenever either collection changes and raises Version each time. Labels are read from those
 * indexes. Color indices are handed out in the order subjects are first asked for, cycling over a
 * fixed list of colors.
 */
using Epiforge.Extensions.Components;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using Tachyon.Data;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

public sealed record TimeframeSubject
{
    /// <summary>
    /// Two shared scopes serve every subject, and Scope picks one by IsWorkItem.
    /// </summary>
    static readonly IEntityScope assignmentScope = new BuiltInEntityScope(BuiltInType.Assignment);
    static readonly IEntityScope workItemScope = new BuiltInEntityScope(BuiltInType.WorkItem);

    /// <summary>
    /// Defaults to true, so a subject built without IsWorkItem, as in Search, is a work item.
    /// </summary>
    public bool IsWorkItem { get; init; } = true;

    public Guid Id { get; init; }

    public IEntityScope Scope => IsWorkItem ? workItemScope : assignmentScope;
}

public sealed class TimeframeSubjectCatalog : SyncDisposable
{
    static readonly IReadOnlyList<string> colors;
    Dictionary<Guid, IViewEntry>? assignmentEntries;
    readonly ISubjectChoices choices;
    /// <summary>
    /// colorIndices and palette grow together under the lock and are never cleared here, so a
    /// subject keeps its index for the catalog's lifetime.
    /// </summary>
    readonly Dictionary<TimeframeSubject, int> colorIndices = [];
    readonly Lock gate = new();
    readonly List<TimeframeSubject> palette = [];
    int version;
    int versionCounter;
    Dictionary<Guid, IViewEntry>? workItemEntries;

    static TimeframeSubjectCatalog() =>
        colors = ["#64b5f6", "#81c784", "#ffb74d", "#ba68c8", "#4db6ac", "#f06292", "#a1887f", "#90a4ae", "#dce775", "#7986cb"];

    /// <summary>
    /// Subscribes to both choice collections first, then builds the indexes once. The casts throw
    /// if either collection does not implement INotifyCollectionChanged.
    /// </summary>
    TimeframeSubjectCatalog(ISubjectChoices choices)
    {
        this.choices = choices;
        ((INotifyCollectionChanged)choices.AssignmentChoices).CollectionChanged += ChoicesChanged;
        ((INotifyCollectionChanged)choices.WorkItemChoices).CollectionChanged += ChoicesChanged;
        Index();
    }

    /// <summary>
    /// The catalog of the subjects an editor offers (the person's assignments and the work items not yet assigned).
    /// </summary>
    public static Task<TimeframeSubjectCatalog> CreateAsync(ISubjectChoices choices) =>
        Task.FromResult(new TimeframeSubjectCatalog(choices));

    /// <summary>
    /// The colors of the palette, by color index.
    /// </summary>
    public static IReadOnlyList<string> Colors => colors;

    void ChoicesChanged(object? sender, NotifyCollectionChangedEventArgs e) => Index();

    void Index()
    {
        using (gate.EnterScope())
        {
            // ToDictionary throws on a duplicate EntityId within either list.
            assignmentEntries = choices.AssignmentChoices.ToDictionary(entry => entry.EntityId);
            workItemEntries = choices.WorkItemChoices.ToDictionary(entry => entry.EntityId);
            // Each rebuild raises Version by one; after the first build and two changes it is 3.
            Version = ++versionCounter;
        }
    }

    /// <summary>
    /// The subject a time slice is of.
    /// </summary>
    public static TimeframeSubject Of(ITimeframeEditorTimeSlice timeSlice) =>
        new() { Id = timeSlice.SubjectId, IsWorkItem = timeSlice.SubjectScope is BuiltInEntityScope { BuiltInType: BuiltInType.WorkItem } };

    /// <summary>
    /// A subject's label: the first value its choice shows.
    /// </summary>
    public string Label(TimeframeSubject? subject)
    {
        if (subject is null)
            return string.Empty;
        IViewEntry? entry;
        // Only the lookup is locked, because Index swaps in whole new dictionaries rather than
        // editing them.
        using (gate.EnterScope())
            entry = (subject.IsWorkItem ? workItemEntries : assignmentEntries)?.GetValueOrDefault(subject.Id);
        // With no matching entry, or an entry with no values, the label falls back to "Work item"
        // or "Assignment".
        return entry?.Values.Values.FirstOrDefault() is { } value ? TimingFormulaValueControl.Format(value) : subject.IsWorkItem ? "Work item" : "Assignment";
    }

    /// <summary>
    /// The subjects whose labels have the text, assignments first, at most <paramref name="limit"/>.
    /// </summary>
    public IReadOnlyList<TimeframeSubject> Search(string? text, int limit) =>
        [.. choices.AssignmentChoices.Select(entry => new TimeframeSubject { Id = entry.EntityId, IsWorkItem = false })
            .Concat(choices.WorkItemChoices.Select(entry => new TimeframeSubject { Id = entry.EntityId }))
            .Where(subject => string.IsNullOrWhiteSpace(text) || Label(subject).Contains(text, StringComparison.CurrentCultureIgnoreCase))
            .Take(limit)];

    /// <summary>
    /// A subject's color index: the order in which the catalog first met it, so a subject keeps its color.
    /// </summary>
    public int ColorIndex(TimeframeSubject subject)
    {
        using (gate.EnterScope())
        {
            if (!colorIndices.TryGetValue(subject, out var index))
            {
                // With ten colors, the eleventh subject met gets 10 % 10 = 0 and shares the first
                // subject's color.
                index = palette.Count % colors.Count;
                colorIndices.Add(subject, index);
                palette.Add(subject);
            }
            return index;
        }
    }

    protected override bool Dispose(bool disposing)
    {
        if (disposing)
        {
            ((INotifyCollectionChanged)choices.AssignmentChoices).CollectionChanged -= ChoicesChanged;
            ((INotifyCollectionChanged)choices.WorkItemChoices).CollectionChanged -= ChoicesChanged;
        }
        return true;
    }

    public IReadOnlyList<TimeframeSubject> Palette => palette;

    public int Version
    {
        get => version;
        private set => version = value;
    }
}
