namespace Tachyon.Data;

/// <summary>A trait a preview names, with what there is to decide about
/// it; the list of choices when its type is a list.</summary>
public sealed record PresetPreviewTrait
{
    /// <summary>
    /// Meaningful only when DataType is a list; the choices a person would pick from.
    /// </summary>
    public IReadOnlyList<string> ListValues { get; init; }

    public string Name { get; init; }

    public DataType DataType { get; init; }

    /// <summary>
    /// The entity the trait attaches to.
    /// </summary>
    public ITraitSubject Subject { get; init; }
}
