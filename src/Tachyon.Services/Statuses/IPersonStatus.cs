/*
 * One status's current value for one person, with whether it is alerting, observable through
 * property change events.
 */
namespace Tachyon.Services.Statuses;

using System;
using System.ComponentModel;
using Tachyon.Data;

public interface IPersonStatus : INotifyPropertyChanged, INotifyPropertyChanging
{
    bool IsAlerting { get; }

    Guid PersonId { get; }

    IStatus Status { get; }

    IViewEntryValue Value { get; }
}
