/*
 * Holds one node of a formula being built, as a tree of slots. A slot is empty, a leaf node, a
 * function call or a quote, and calls and quotes have a child slot for each part. Place and Shape
 * turn a node into slots, Compose turns slots back into a node, and Refresh pushes the builder's
 * check of that node back down. Refresh gives each slot its check, choices and argument limits.
 * Every public edit reshapes the tree and then calls builder.Update, which composes, checks and
 * refreshes from the root.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Epiforge.Extensions.Components;
using OneOf;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

public class FormulaBuilderSlot : PropertyChangeNotifier, IFormulaBuilderSlot, INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// Arguments holds only FormulaBuilderSlot items, because FormulaBuilderArguments casts each
    /// one to that type.
    /// </summary>
    private readonly ObservableCollection<IFormulaBuilderSlot> arguments;
    private readonly FormulaBuilder builder;
    /// <summary>
    /// Both argument flags are recomputed in Refresh from the function's overloads and the current
    /// argument count.
    /// </summary>
    private bool canAddArgument;
    private bool canRemoveArgument;
    private FormulaCheck check;
    /// <summary>
    /// Replaced whole in Refresh; Choices has no setter, so its change notice is raised by hand
    /// there.
    /// </summary>
    private IReadOnlyList<FormulaBuilderChoice> choices;
    private FormulaFunction? function;
    /// <summary>
    /// Kind, Function and Leaf are written together in Shape. Function is set only for a call and
    /// Leaf only for a leaf; both are null otherwise.
    /// </summary>
    private FormulaBuilderSlotKind kind;
    private IFormulaNode? leaf;
    private IReadOnlyList<string> parameterNames;

    public ReadOnlyObservableCollection<IFormulaBuilderSlot> Arguments { get; }

    public IFormulaBuilder Builder => builder;

    public bool CanAddArgument
    {
        get => canAddArgument;
        internal set => SetBackedProperty(ref canAddArgument, value);
    }

    public bool CanRemoveArgument
    {
        get => canRemoveArgument;
        internal set => SetBackedProperty(ref canRemoveArgument, value);
    }

    public FormulaCheck Check
    {
        get => check;
        internal set => SetBackedProperty(ref check, value);
    }

    public IReadOnlyList<FormulaBuilderChoice> Choices => choices;

    /// <summary>
    /// Each cast throws if an argument is some other IFormulaBuilderSlot.
    /// </summary>
    internal IEnumerable<FormulaBuilderSlot> FormulaBuilderArguments => arguments.Cast<FormulaBuilderSlot>();

    internal FormulaBuilderSlot? FormulaBuilderParent { get; }

    public FormulaFunction? Function
    {
        get => function;
        private set => SetBackedProperty(ref function, value);
    }

    public FormulaBuilderSlotKind Kind
    {
        get => kind;
        private set => SetBackedProperty(ref kind, value);
    }

    public IFormulaNode? Leaf
    {
        get => leaf;
        private set => SetBackedProperty(ref leaf, value);
    }

    /// <summary>
    /// Node is the formula node this slot stands for. It can be set from inside the assembly
    /// without raising change notices.
    /// </summary>
    internal IFormulaNode? Node { get; set; }

    public IReadOnlyList<string> ParameterNames => parameterNames;

    /// <summary>
    /// Parent is null only for the root slot.
    /// </summary>
    public IFormulaBuilderSlot? Parent => FormulaBuilderParent;

    /// <summary>
    /// Position is the slot's index among its parent's arguments.
    /// </summary>
    public int Position { get; }

    internal FormulaBuilderSlot(FormulaBuilder builder, FormulaBuilderSlot? parent, int position)
    {
        this.builder = builder;
        FormulaBuilderParent = parent;
        Position = position;
        arguments = [];
        Arguments = new(arguments);
        check = new() { Node = FormulaBuilder.Placeholder };
        choices = [];
        parameterNames = [];
    }

    /// <inheritdoc/>
    public bool Accepts(IFormulaNode node) => builder.Accepts(this, node);

    /// <inheritdoc/>
    public void AddArgument()
    {
        if (!CanAddArgument)
            throw new InvalidOperationException("The function takes no further argument.");
        // The new slot's position is the current count, so positions keep matching indices. The
        // slot starts empty until something is chosen for it.
        arguments.Add(new FormulaBuilderSlot(builder, this, arguments.Count));
        builder.Update();
    }

    /// <inheritdoc/>
    public void Choose(FormulaBuilderChoice choice)
    {
        switch (choice.Kind)
        {
            case FormulaBuilderChoiceKind.Function:
                var formulaFunction = choice.Function!.Value;
                // Takes the minimum, over the overloads, of the parameters that are neither
                // Repeating nor Trailing. For example, overloads (Normal, Normal) and (Normal,
                // Repeating) give 2 and 1, so the call gets one empty slot. With no overloads,
                // DefaultIfEmpty makes the count 0.
                var count = builder.GetOverloads(formulaFunction).Select(overload => overload.Parameters.Count(parameter => parameter.FormulaFunctionOverloadParameterType is not (FormulaFunctionOverloadParameterType.Repeating or FormulaFunctionOverloadParameterType.Trailing))).DefaultIfEmpty().Min();
                Shape(FormulaBuilderSlotKind.FunctionCall, formulaFunction, null, Enumerable.Repeat<IFormulaNode?>(null, count));
                break;
            case FormulaBuilderChoiceKind.Quote:
                // A quote always gets exactly one argument slot, which Compose reads as parts[0].
                Shape(FormulaBuilderSlotKind.Quote, null, null, [null]);
                break;
            default:
                // Every other kind becomes a node. A kind that GetChoiceNode does not map gives
                // null, which throws here before anything changes.
                Place(builder.GetChoiceNode(this, choice) ?? throw new ArgumentException("The choice places no node.", nameof(choice)));
                break;
        }
        builder.Update();
    }

    /// <inheritdoc/>
    public void Clear()
    {
        Shape(FormulaBuilderSlotKind.Empty, null, null, []);
        builder.Update();
    }

    /// <inheritdoc/>
    public void RemoveArgument()
    {
        if (!CanRemoveArgument)
            throw new InvalidOperationException("The function needs its last argument.");
        // Only the last argument is removed, so the remaining positions still match their indices.
        arguments.RemoveAt(arguments.Count - 1);
        builder.Update();
    }

    /// <inheritdoc/>
    public void Set(IFormulaNode node)
    {
        Place(node);
        builder.Update();
    }

    /// <summary>
    /// Makes the node the slot's content: a function call or a quote gets a slot for each part, and
    /// a call of a parameter function stays one leaf.
    /// </summary>
    internal void Place(IFormulaNode node)
    {
        switch (node)
        {
            // A parameter-function call whose only argument is a guid node stays one leaf, so the
            // parameter is handled as a unit. Any other call becomes a call slot with one child
            // per parameter.
            case FormulaFunctionCallNode call when !(FormulaPatternHole.ParameterFunctions.Values.Contains(call.FormulaFunction) && call.Parameters is [FormulaGuidNode]):
                Shape(FormulaBuilderSlotKind.FunctionCall, call.FormulaFunction, null, call.Parameters);
                break;
            case FormulaFormulaNode quote:
                Shape(FormulaBuilderSlotKind.Quote, null, null, [quote.Value]);
                break;
            // Place never calls builder.Update, so Set and Choose call it afterwards.
            default:
                Shape(FormulaBuilderSlotKind.Leaf, null, node, []);
                break;
        }
    }

    /// <summary>
    /// Makes the node the slots stand for; an empty slot, or a trait or entity not chosen yet, leaves
    /// the structure incomplete. One slot can be given another node, to try it there.
    /// </summary>
    internal IFormulaNode Compose(out bool isComplete, FormulaBuilderSlot? trial = null, IFormulaNode? trialNode = null)
    {
        // During a trial, the chosen slot returns trialNode instead of its own content and counts
        // as incomplete. This lets FitsTrait compare checks without changing the tree.
        if (this == trial)
        {
            isComplete = false;
            return trialNode!;
        }
        // A call or quote is complete only when every child is complete. A leaf is complete unless
        // it is a guid node with an empty id. An empty slot composes to the placeholder and is
        // incomplete.
        var argumentsComplete = true;
        // ToList runs the lambda at once, so argumentsComplete is final before the switch reads
        // it.
        var parts = FormulaBuilderArguments.Select(argument =>
        {
            var part = argument.Compose(out var isPartComplete, trial, trialNode);
            argumentsComplete &= isPartComplete;
            return part;
        }).ToList();
        (isComplete, var node) = Kind switch
        {
            FormulaBuilderSlotKind.FunctionCall => (argumentsComplete, (IFormulaNode)new FormulaFunctionCallNode(Function!.Value, parts)),
            FormulaBuilderSlotKind.Quote => (argumentsComplete, new FormulaFormulaNode(parts[0])),
            FormulaBuilderSlotKind.Leaf => (Leaf is not FormulaGuidNode { Guid: var id } || id != Guid.Empty, Leaf!),
            _ => (false, FormulaBuilder.Placeholder)
        };
        return node;
    }

    /// <summary>
    /// Takes this slot's part of the check, and works out what the slot offers.
    /// </summary>
    internal void Refresh(FormulaCheck slotCheck)
    {
        // Node is set without a change notice. The loop below reads it back for a child that has
        // no matching argument check.
        Node = slotCheck.Node;
        Check = slotCheck;
        // GetChoices reads the parent's function and argument count, which the shape already
        // fixes, so it can run before the children are refreshed.
        choices = builder.GetChoices(this);
        OnPropertyChanged(nameof(Choices));
        parameterNames = FormulaBuilderParent is { Function: { } parentFunction }
            ? [.. builder.GetOverloads(parentFunction).Select(overload => FormulaChecker.GetParameter(overload, Position)?.Name).OfType<string>().Distinct()]
            : [];
        OnPropertyChanged(nameof(ParameterNames));
        var overloads = Function is { } formulaFunction ? builder.GetOverloads(formulaFunction) : [];
        // For example, with overloads that take one or two arguments and two present,
        // CanAddArgument is false because three is not taken, and CanRemoveArgument is true
        // because one is.
        CanAddArgument = overloads.Any(overload => FormulaChecker.TakesArgumentCount(overload, arguments.Count + 1));
        CanRemoveArgument = arguments.Count > 0 && overloads.Any(overload => FormulaChecker.TakesArgumentCount(overload, arguments.Count - 1));
        var position = 0;
        // The counter advances only while argument checks remain. Children beyond the check's
        // argument count get a fresh check built from their last node, or from the placeholder.
        foreach (var argument in FormulaBuilderArguments)
            argument.Refresh(position < slotCheck.Arguments.Count ? slotCheck.Arguments[position++] : new() { Node = argument.Node ?? FormulaBuilder.Placeholder });
    }

    void Shape(FormulaBuilderSlotKind newKind, FormulaFunction? newFunction, IFormulaNode? newLeaf, IEnumerable<IFormulaNode?> parts)
    {
        // The old children are dropped first, and each new child takes the current count as its
        // position, so positions run 0, 1, 2 in order.
        arguments.Clear();
        foreach (var part in parts)
        {
            var argument = new FormulaBuilderSlot(builder, this, arguments.Count);
            if (part is not null)
                argument.Place(part);
            arguments.Add(argument);
        }
        // These are set after the children exist, so each change notice is raised with the new
        // arguments already in place.
        Function = newFunction;
        Leaf = newLeaf;
        Kind = newKind;
    }
}
