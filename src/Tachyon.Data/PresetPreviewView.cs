namespace Tachyon.Data;

/// <summary>A view a preview names, with the kind of entity it lists.</summary>
public sealed record PresetPreviewView
{
    /// <summary>
    /// The kind of entity the view lists, shown beside its name.
    /// </summary>
    public IEntityScope EntityScope { get; init; }

    public string Name { get; init; }
}
