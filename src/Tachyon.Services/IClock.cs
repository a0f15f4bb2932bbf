/*
 * A clock that gives the local time, its time zone and the UTC time. Its property-change and
 * disposal notifications let observers follow it and learn when it ends.
 */
using System.ComponentModel;
using Autofac;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using Tachyon.Data;
using System.Diagnostics.CodeAnalysis;

namespace Tachyon.Services;

public interface IClock : IDisposable, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, global::Epiforge.Extensions.Components.INotifyDisposed, global::Epiforge.Extensions.Components.INotifyDisposing, global::Epiforge.Extensions.Components.INotifyDisposalOverridden, global::Epiforge.Extensions.Components.IDisposalStatus
{
    DateTimeOffset Now { get; }
    TimeZoneInfo TimeZone { get; }
    DateTimeOffset UtcNow { get; }
}
