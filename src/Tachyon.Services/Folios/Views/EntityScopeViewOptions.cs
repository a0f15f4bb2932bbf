/*
 * Extends the shared view options with a required entity scope.
 */
using Tachyon.Data;

namespace Tachyon.Services.Folios.Views;

public class EntityScopeViewOptions : ViewOptions
{
    public required IEntityScope EntityScope { get; init; }
}
