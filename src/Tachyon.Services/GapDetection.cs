/*
 * Declares the gap detector over a person's time within a horizon. The days, minimum length and
 * work schedule can be changed. Chosen gaps are filled either directly with a subject and optional
 * trait values, or through a gap filler. It also defines OrderingKey, a wrapper that sorts a value
 * in either direction.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autofac;
using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;
using Microsoft.VisualStudio.Threading;
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Services;

public interface IGapDetector : IDisposable, IDisposalStatus, INotifyDisposalOverridden, INotifyDisposed, INotifyDisposing, INotifyPropertyChanged, INotifyPropertyChanging
{
    int Days { get; set; }
    ReadOnlyObservableCollection<DetectedGap> Gaps { get; }
    DateTimeOffsetRange Horizon { get; }
    Task Initialization { get; }
    TimeSpan MinimumLength { get; set; }
    Guid PersonId { get; }
    WorkSchedule Schedule { get; set; }

    Task<IReadOnlyList<Guid>> FillAsync(IReadOnlyList<DetectedGap> gaps, IEntityScope subjectScope, Guid subjectId, string? reason = null, IReadOnlyDictionary<Guid, ITraitValue>? traitValues = null);
    ValueTask<IGapFiller> StartFillingAsync(IReadOnlyList<DetectedGap> gaps);
}

sealed partial class OrderingKey(bool descending, IComparable value) : IComparable
{
    /// <summary>
    /// The sign is flipped when descending. With values 3 and 5 the comparer is negative, so
    /// ascending puts 3 first and descending puts 5 first.
    /// </summary>
    private readonly bool descending = descending;
    private readonly IComparable value = value;

    /// <summary>
    /// Orders by the value, reversed when descending; a key with no value to compare comes first.
    /// </summary>
    public int CompareTo(object? obj) =>
        obj is OrderingKey other ? (descending ? -1 : 1) * Comparer<object>.Default.Compare(value, other.value) : 1;
}
