/*
 * Bundles a chart's definition and main perspective with optional perspectives per entity scope,
 * empty by default.
 */
using Tachyon.Data;

namespace Tachyon.Services.Folios.Views;

public class ChartOptions
{
    public required ChartDefinition Definition { get; init; }
    public required IFolioViewPerspective Perspective { get; init; }
    public IReadOnlyDictionary<IEntityScope, IFolioViewPerspective> SelectionPerspectives { get; init; } = new Dictionary<IEntityScope, IFolioViewPerspective>();
}
