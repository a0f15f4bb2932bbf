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
    /// Pairs a status's compiled formula with the per-person result it produces, keyed in entries
    /// by status ID.
    /// </summary>
    sealed class Entry
    {
        public IRuntimeFormulaNode ObservedFormula { get; set; }
        public FolioPersonStatus PersonStatus { get; set; }
    }

    readonly IDynamoCore dynamoCore;
    readonly Dictionary<Guid, Entry> entries = [];
    readonly IExpressionObserver expressionObserver;
    /// <summary>
    /// Guards entries, statusesObservers and isReleased; StatusesObservation takes this same lock
    /// to unsubscribe.
    /// </summary>
    readonly Lock gate = new();
    /// <summary>
    /// Set once the set has been released, so later work can tell it should no longer proceed.
    /// </summary>
    bool isReleased;
    /// <summary>
    /// Formula build options are cached together with optionsPerson, the person they were built
    /// for.
    /// </summary>
    FormulaExpressionBuildingOptions options;
    IDynamoPerson optionsPerson;
    readonly IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> selectionPerspectives;
    readonly ObservableCollection<IPersonStatus> statuses = [];
    /// <summary>
    /// Handle returned to a statuses observer; disposing it removes that observer under gate.
    /// </summary>
    sealed class StatusesObservation(FolioPersonStatusSet set, Action<IReadOnlyList<IPersonStatus>> statusesObserver) : IDisposable
    {
        public void Dispose()
        {
            using (set.gate.EnterScope())
                set.statusesObservers.Remove(statusesObserver);
        }
    }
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
}
