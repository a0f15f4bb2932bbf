using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using Epiforge.Extensions.Collections.ObjectModel;
using Epiforge.Extensions.Components;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

/// <summary>Folio-backed <see cref="IEntityEditorField"/> for one property or trait of an entity.</summary>
public partial class FolioEntityEditorField : SyncDisposable, IEntityEditorField
{
    /// <summary>
    /// Shared by every instance because it is static and readonly, so it must be filled once in the
    /// static constructor and never changed afterwards.
    /// </summary>
    static readonly IReadOnlyList<DataType> traitValueDataTypes;

    /// <summary>
    /// Kept apart from currents, so a comparison between the two can tell a local edit from a
    /// change made elsewhere; the two arrays are readonly and cannot be swapped for new ones.
    /// </summary>
    readonly object?[] baselines;

    bool canCreateChoice;

    readonly ObservableRangeCollection<IEntityEditorFieldValueChoice> choices;

    readonly ClientListMirror<IEntityEditorFieldValueChoice> choicesMirror;

    IReadOnlyList<IViewEntry>? choicesPagerEntries;

    readonly IViewPerspectivePager choicesPager;

    readonly List<object> createdChoices;

    readonly object?[] currents;

    object? currentValue;

    object? defaultValue;

    readonly IDynamoCore dynamoCore;

    readonly IReadOnlyList<IDynamoEntity> entities;

    IViewEntry? entry;

    /// <summary>
    /// One gate per field editor; code that reads or writes the private state below should hold it
    /// so the state and the public properties change together.
    /// </summary>
    readonly Lock gate = new();

    readonly bool hasScopeValue;

    EntityEditorFieldInvalidity invalidity;

    bool isChanged;

    bool isConflicted;

    bool isMixed;

    bool isSet;

    readonly EntityEditorMode mode;

    string? name;

    EntityEditorFieldReadOnlyReason readOnlyReason;

    readonly object? scopeValue;

    /// <summary>
    /// Each stored action is kept so it can be run later, which points to undoing subscriptions;
    /// disposal is the place to run them all.
    /// </summary>
    readonly List<Action> subscriptions;

    readonly IDynamoTimeSlice? timedSlice;

    readonly IDynamoPerson? timingPerson;

    object? value;

    bool valueDeleted;

    /// <summary>
    /// Null until a filter is assigned; callers must check for null before using it.
    /// </summary>
    Func<IEnumerable<IViewEntry>, IEnumerable<(object, IViewEntry)>>? visibleChoices;

    /// <inheritdoc />
    public bool CanCreateChoice { get; private set; }

    /// <inheritdoc />
    public ReadOnlyObservableCollection<IEntityEditorFieldValueChoice> Choices { get; }

    /// <inheritdoc />
    public object? CurrentValue { get; private set; }

    /// <inheritdoc />
    public DataType DataType { get; }

    /// <inheritdoc />
    public IEntityEditor Editor { get; }

    /// <inheritdoc />
    public IViewEntry? Entry { get; private set; }

    /// <inheritdoc />
    public Task Initialization { get; }

    internal object? InitialValue { get; }

    /// <inheritdoc />
    public EntityEditorFieldInvalidity Invalidity { get; private set; } = EntityEditorFieldInvalidity.Valid;

    /// <inheritdoc />
    public bool IsChanged { get; private set; } = false;

    /// <inheritdoc />
    public bool IsConflicted { get; private set; } = false;

    /// <inheritdoc />
    public bool IsMixed { get; private set; } = false;

    /// <inheritdoc />
    public bool IsRequired { get; }

    /// <inheritdoc />
    public string? Name { get; private set; }

    /// <summary>
    /// No setter, so this stays null unless it is set in the constructor.
    /// </summary>
    object? CommonBaseline
    {
        get;
    } = null;

    /// <inheritdoc />
    public EntityEditorFieldReadOnlyReason ReadOnlyReason { get; private set; } = EntityEditorFieldReadOnlyReason.NotApplicable;

    /// <summary>
    /// Holds either an intrinsic value or the trait object itself, while Source exposes only a Guid
    /// for the trait; the two must name the same source.
    /// </summary>
    internal OneOf<IntrinsicValue, IDynamoTrait> RuntimeSource
    {
        get;
    }

    /// <inheritdoc />
    public OneOf<IntrinsicValue, Guid> Source
    {
        get;
    }

    /// <inheritdoc />
    public object? Value { get; set; }
}
