/*
 * Keeps, for one person, a FolioPersonStatus for each status the person can see, each following
 * that status's runtime formula for the person through a FolioViewEntryValue. Update does the
 * work: it drops statuses that are hidden, gone or whose runtime formula instance changed, adds
 * new ones, refreshes alerting on the rest, and then passes a copied list to every registered
 * observer outside the lock. ObserveStatuses registers an observer and calls it at once with the
 * current list. Release tears down every entry and makes later Update calls do nothing. One lock
 * guards the entries, the status collection and the observer list.
 */
using System.Collections.ObjectModel;
using Epiforge.Extensions.Expressions.Observable;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;

namespace Tachyon.Services.Folios.Statuses;

/// <summary>
/// Represents a set of folio status values for a single person
/// </summary>
internal sealed class FolioPersonStatusSet
{
    /// <summary>
    /// Remembers the runtime formula instance a person status was built from, so Update can tell by
    /// reference that the formula was replaced.
    /// </summary>
    sealed class Entry
    {
        public IRuntimeFormulaNode ObservedFormula { get; set; }
        public FolioPersonStatus PersonStatus { get; set; }
    }

    readonly IDynamoCore dynamoCore;
    readonly Dictionary<Guid, Entry> entries = [];
    readonly IExpressionObserver expressionObserver;
    readonly Lock gate = new();
    bool isReleased;
    FormulaExpressionBuildingOptions options;
    /// <summary>
    /// The person object the options were built for; options are rebuilt only when dynamoCore
    /// returns a different object for the same ID.
    /// </summary>
    IDynamoPerson optionsPerson;
    readonly IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives;
    readonly ObservableCollection<IPersonStatus> statuses = [];
    sealed class StatusesObservation(FolioPersonStatusSet set, Action<IReadOnlyList<IPersonStatus>> statusesObserver) : IDisposable
    {
        public void Dispose()
        {
            using (set.gate.EnterScope())
                set.statusesObservers.Remove(statusesObserver);
        }
    }
    /// <summary>
    /// Observers are called outside the gate with a copied list; StatusesObservation.Dispose
    /// removes one under the gate.
    /// </summary>
    readonly List<Action<IReadOnlyList<IPersonStatus>>> statusesObservers = [];

    /// <summary>
    /// The person's ID
    /// </summary>
    public Guid PersonId { get; }

    /// <summary>
    /// The number of references to this person
    /// </summary>
    internal int References { get; set; }

    /// <summary>
    /// The current statuses
    /// </summary>
    public ReadOnlyObservableCollection<IPersonStatus> Statuses { get; }

    internal FolioPersonStatusSet(Guid personId, IDynamoCore dynamoCore, IExpressionObserver expressionObserver, IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives)
    {
        PersonId = personId;
        this.dynamoCore = dynamoCore;
        this.expressionObserver = expressionObserver;
        this.selectionPerspectives = selectionPerspectives;
        Statuses = new(statuses);
    }

    /// <summary>
    /// Adding the observer and copying the list under the same lock means the observer starts from
    /// the current statuses and then receives every later Update.
    /// </summary>
    internal IDisposable ObserveStatuses(Action<IReadOnlyList<IPersonStatus>> statusesObserver)
    {
        IReadOnlyList<IPersonStatus> list;
        using (gate.EnterScope())
        {
            statusesObservers.Add(statusesObserver);
            list = [.. statuses];
        }
        statusesObserver(list);
        return new StatusesObservation(this, statusesObserver);
    }

    /// <summary>
    /// Stops observing the person's statuses.
    /// </summary>
    internal void Release()
    {
        using (gate.EnterScope())
        {
            // Set under the lock, so an Update that has not yet taken the lock returns early
            // instead of recreating entries.
            isReleased = true;
            foreach (var entry in entries.Values)
                entry.PersonStatus.Release();
            entries.Clear();
            statuses.Clear();
        }
    }

    /// <summary>
    /// IDs with no entry are ignored, so the flag reaches only statuses currently visible to the
    /// person.
    /// </summary>
    internal void SetAlerting(Guid statusId, bool isAlerting)
    {
        using (gate.EnterScope())
            if (entries.TryGetValue(statusId, out var entry))
                entry.PersonStatus.SetAlertingOn(isAlerting);
    }

    /// <summary>
    /// Follows the statuses: those the person does not see (their visibility is not true for the
    /// person) are left out, and a status whose runtime formula changed is observed again; the
    /// observers get the resulting list.
    /// </summary>
    internal void Update(IEnumerable<FolioStatus> folioStatuses, Func<Guid, bool> isAlerting)
    {
        IReadOnlyList<IPersonStatus> list;
        List<Action<IReadOnlyList<IPersonStatus>>> observers;
        using (gate.EnterScope())
        {
            // A released set, or a person dynamoCore no longer finds, returns without notifying
            // observers.
            if (isReleased || dynamoCore.TryGetPerson(PersonId) is not { } person)
                return;
            if (!ReferenceEquals(optionsPerson, person))
            {
                // The options carry an empty parameter dictionary together with the person, and
                // are used for both visibility predicates and status formulas.
                options = new FormulaExpressionBuildingOptions(new global::Epiforge.Extensions.Collections.ObjectModel.ObservableDictionary<Guid, object?>().AsReadOnly(), person);
                optionsPerson = person;
            }
            // A status without a visibility formula counts as visible; ToDictionary throws if two
            // statuses share an ID.
            var visible = folioStatuses.Where(status => status.RuntimeVisibility is null || IsTrue(status.RuntimeVisibility, person)).ToDictionary(status => status.Id);
            // Iterates over a copy because entries is changed in the loop; for example, a status
            // whose formula was replaced through FolioStatus.Update is removed here and recreated
            // below with a new observation.
            foreach (var (statusId, entry) in entries.ToList())
                if (!visible.TryGetValue(statusId, out var status) || !ReferenceEquals(entry.ObservedFormula, status.RuntimeFormula))
                {
                    entries.Remove(statusId);
                    statuses.Remove(entry.PersonStatus);
                    entry.PersonStatus.Release();
                }
            foreach (var status in visible.Values)
            {
                if (entries.TryGetValue(status.Id, out var entry))
                {
                    // An existing entry keeps its observation; only its alerting flag is refreshed
                    // from the callback.
                    entry.PersonStatus.SetAlertingOn(isAlerting(status.Id));
                    continue;
                }
                var personStatus = new FolioPersonStatus(PersonId, status);
                personStatus.Observe(new FolioViewEntryValue(dynamoCore, expressionObserver, person, status.RuntimeFormula, options, selectionPerspectives), isAlerting(status.Id));
                entries.Add(status.Id, new Entry { ObservedFormula = status.RuntimeFormula, PersonStatus = personStatus });
                statuses.Add(personStatus);
            }
            // The copies are taken under the lock, and observers run after it is released.
            list = [.. statuses];
            observers = [.. statusesObservers];
        }
        foreach (var observer in observers)
            observer(list);
    }

    /// <summary>
    /// Evaluates visibility once rather than following it: the observation is disposed as soon as
    /// its result is read.
    /// </summary>
    bool IsTrue(IRuntimeFormulaNode formula, IDynamoPerson person)
    {
        using var observation = expressionObserver.Observe(formula.BuildPredicateExpression(options), person);
        return observation.Evaluation.Result;
    }
}
