/*
 * Carries the action manager an actions editor is given, set once at creation.
 */
using Tachyon.Services.Actions;

namespace Tachyon.Services.Folios.Editors;

public class ActionsEditorOptions
{
    readonly IActionManager actionManager;

    public required IActionManager ActionManager { get => actionManager; init => actionManager = value; }
}
