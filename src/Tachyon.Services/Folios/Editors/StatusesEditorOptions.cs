/*
 * Holds the required status manager, set once at initialization.
 */
using Tachyon.Services.Statuses;

namespace Tachyon.Services.Folios.Editors;

public class StatusesEditorOptions
{
    public required IStatusManager StatusManager { get; init; }
}
