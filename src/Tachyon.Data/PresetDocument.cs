using System.Text.Json.Serialization;

namespace Tachyon.Data;

/// <summary>
/// One preset library file, reduced to plain values: everything the
/// format holds, spoken in names rather than ids, the shape a file parses
/// into and serializes from. No entity assembly sits in it, no storage or
/// validation type appears; resolving one of these against a database is
/// the reader's half of the work.
/// </summary>
public sealed record PresetDocument
{
    /// <summary>The one format version the reader accepts today.</summary>
    public const int CurrentFormatVersion = 1;

    /// <summary>
    /// No default here, so this list is null unless the file or the builder sets it.
    /// </summary>
    public IReadOnlyList<ActionPattern> ActionPatterns { get; init; }

    public IReadOnlyList<ActionDefinition> Actions { get; init; }

    /// <summary>The author named in the file's header, when one is.</summary>
    [JsonPropertyOrder(-2)]
    public PresetAttribution? Author { get; init; }

    /// <summary>The named presets this one extends, nearest first; empty
    /// for a preset of its own.</summary>
    public IReadOnlyList<PresetAncestor> BasedOn { get; init; }

    /// <summary>The question's answers, in order; empty when there is no
    /// question.</summary>
    [JsonPropertyOrder(-3)]
    public IReadOnlyList<string> Choices { get; init; }

    /// <summary>
    /// Null means the built-in conventions throughout, not an empty override.
    /// </summary>
    public PresetConventions? Conventions { get; init; }

    /// <summary>Authored up front as the file's when-header field; the
    /// computed-archive filename's revision date comes from your
    /// publication date, which a build can't know — you set the field
    /// when you publish.</summary>
    [JsonPropertyOrder(-1)]
    public DateTimeOffset Created { get; init; }

    /// <summary>
    /// Defaults to empty so a file without tiles deserializes to an empty list rather than null.
    /// </summary>
    public IReadOnlyList<IDashboardTile> DashboardTiles { get; init; } = Array.Empty<IDashboardTile>();

    /// <summary>
    /// At most one default formula per kind; the id names a formula in TimingFormulas.
    /// </summary>
    public IReadOnlyDictionary<TimingFormulaKind, Guid> DefaultTimingFormulaIds { get; init; } = new Dictionary<TimingFormulaKind, Guid>();

    public WorkSchedule? DefaultWorkSchedule { get; init; }

    /// <summary>
    /// Negative orders put header fields first when serialized: FormatVersion, Name, Description,
    /// Choices, Author, Created, then the rest.
    /// </summary>
    [JsonPropertyOrder(-4)]
    public string Description { get; init; }

    /// <summary>The file's format version; absent in older files, which
    /// are format 0.</summary>
    [JsonPropertyOrder(-6)]
    public int FormatVersion { get; init; }

    public IReadOnlyList<FormulaPattern> FormulaPatterns { get; init; } = Array.Empty<FormulaPattern>();

    public IReadOnlyList<ListValue> ListValues { get; init; } = Array.Empty<ListValue>();

    /// <summary>
    /// The only required member; an object initializer without a name does not compile.
    /// </summary>
    [JsonPropertyOrder(-5)]
    public required string Name { get; init; }

    /// <summary>
    /// Keyed by status id; a status absent from the map keeps whatever alerting the reader applies
    /// by default.
    /// </summary>
    public IReadOnlyDictionary<Guid, bool> StatusAlerting { get; init; } = new Dictionary<Guid, bool>();

    public IReadOnlyList<StatusDefinition> Statuses { get; init; } = Array.Empty<StatusDefinition>();

    /// <summary>
    /// Null when the preset names no switch view.
    /// </summary>
    public Guid? SwitchViewId { get; init; }

    public IReadOnlyList<PresetSystemView> SystemViews { get; init; } = Array.Empty<PresetSystemView>();

    public IReadOnlyList<TimingFormulaDefinition> TimingFormulas { get; init; } = Array.Empty<TimingFormulaDefinition>();

    public IReadOnlyList<Trait> Traits { get; init; } = Array.Empty<Trait>();

    public IReadOnlyList<PresetUserView> UserViews { get; init; } = Array.Empty<PresetUserView>();

    /// <summary>
    /// Keyed by view id, across system and user views alike.
    /// </summary>
    public IReadOnlyDictionary<Guid, bool> ViewAlerting { get; init; } = new Dictionary<Guid, bool>();

    public IReadOnlyList<WorkItem> WorkItems { get; init; } = Array.Empty<WorkItem>();
}
