/*
 * Holds one action definition as change-notifying properties, taken from the row given to the
 * constructor. Update then replaces all of them at once, together with the runtime forms of the
 * target, predicate and written values. Those runtime forms stay null until the first Update call,
 * so code that runs the action must expect null before then. Id is the one value that never
 * changes.
 */
using Epiforge.Extensions.Components;
using Tachyon.Data;
using Tachyon.Services.Actions;
using Tachyon.Services.Formulas;

namespace Tachyon.Services.Folios.Actions;

public sealed class FolioAction(ActionDefinition row) : PropertyChangeNotifier, IAction
{
    /// <summary>
    /// Read-only and not touched by Update, so an action keeps the identity of the row it was built
    /// from.
    /// </summary>
    readonly Guid id = row.Id;

    public Guid Id => id;

    string name = row.Name;

    public string Name
    {
        get => name;
        private set => SetField(ref name, value);
    }

    IFormulaNode? predicate = row.Predicate;

    public IFormulaNode? Predicate
    {
        get => predicate;
        private set => SetField(ref predicate, value);
    }

    /// <summary>
    /// Plain auto-properties: setting these raises no change notification, unlike the notifying
    /// properties above.
    /// </summary>
    internal IRuntimeFormulaNode? RuntimePredicate { get; private set; }

    internal IRuntimeFormulaNode? RuntimeTarget { get; private set; }

    internal IReadOnlyList<IRuntimeFormulaNode>? RuntimeValues { get; private set; }

    /// <summary>
    /// The scope is taken from the row's Scope.
    /// </summary>
    IEntityScope scope = row.Scope;

    public IEntityScope Scope
    {
        get => scope;
        private set => SetField(ref scope, value);
    }

    ActionTarget target = row.Target;

    public ActionTarget Target
    {
        get => target;
        private set => SetField(ref target, value);
    }

    IReadOnlyList<ActionWrite> writes = row.Writes;

    public IReadOnlyList<ActionWrite> Writes
    {
        get => writes;
        private set => SetField(ref writes, value);
    }

    /// <summary>
    /// Takes a changed definition and the runtime forms of its formulas.
    /// </summary>
    internal void Update(ActionDefinition definition, IRuntimeFormulaNode? runtimeTarget, IRuntimeFormulaNode? runtimePredicate, IReadOnlyList<IRuntimeFormulaNode> runtimeValues)
    {
        Name = definition.Name;
        Predicate = definition.Predicate;
        Scope = definition.Scope;
        Target = definition.Target;
        Writes = definition.Writes;
        // The runtime forms are assigned only after the five notifying properties are set. Note
        // that the parameter order (target before predicate) differs from the order of the
        // properties.
        RuntimeTarget = runtimeTarget;
        RuntimePredicate = runtimePredicate;
        RuntimeValues = runtimeValues;
    }
}
