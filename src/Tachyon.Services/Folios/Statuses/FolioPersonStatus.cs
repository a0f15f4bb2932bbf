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

    /// <summary>
    /// Whether the status alerts for the person; it is alerting while its value is true.
    /// </summary>
    bool isAlertingOn;

    /// <summary>
    /// Starts observing the status's value for the person.
    /// </summary>
    internal void Observe(FolioViewEntryValue observation, bool isAlertingOn)
    {
        this.observation = observation;
        this.isAlertingOn = isAlertingOn;
        observation.PropertyChanged += ObservationPropertyChanged;
        Refresh();
    }

    internal void SetAlertingOn(bool isAlertingOn)
    {
        this.isAlertingOn = isAlertingOn;
        Refresh();
    }

    internal void Release()
    {
        observation.PropertyChanged -= ObservationPropertyChanged;
        observation.Dispose();
    }

    void ObservationPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) =>
        Refresh();

    void Refresh()
    {
        using (gate.EnterScope())
        {
            Value = observation.Value;
            IsAlerting = isAlertingOn && Value?.AsObject is true;
        }
    }
}
