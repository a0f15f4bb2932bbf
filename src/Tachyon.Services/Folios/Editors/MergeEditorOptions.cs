/*
 * Holds the required list of time slice ids, fixed at initialization.
 */
namespace Tachyon.Services.Folios.Editors;

public class MergeEditorOptions
{
    public required IReadOnlyList<Guid> TimeSliceIds { get; init; }
}
