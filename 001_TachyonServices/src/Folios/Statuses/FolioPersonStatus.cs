using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Statuses;

namespace Tachyon.Services.Folios.Statuses;

/// <summary>
/// Represents a folio status value for a person
/// </summary>
public sealed class FolioPersonStatus : PropertyChangeNotifier, IPersonStatus
{
    /// <summary>
    /// Person and status are fixed at construction; only alerting state and the value change
    /// afterwards.
    /// </summary>
    internal FolioPersonStatus(Guid personId, IStatus status)
    {
        PersonId = personId;
        Status = status;
    }

    /// <summary>
    /// Serializes updates to the observed entry value.
    /// </summary>
    readonly Lock gate = new();
    bool isAlerting;

    /// <inheritdoc/>
    public bool IsAlerting { get => isAlerting; internal set => Set(ref isAlerting, in value); }

    /// <summary>
    /// Observed entry value whose changes feed Value.
    /// </summary>
    FolioViewEntryValue observation;

    /// <inheritdoc/>
    public Guid PersonId { get; }

    /// <inheritdoc/>
    public IStatus Status { get; }

    IViewEntryValue value;

    /// <inheritdoc/>
    public IViewEntryValue Value { get => value; private set => Set(ref this.value, in value); }
}
