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
    private bool canAddArgument;
    private bool canRemoveArgument;
    private FormulaCheck check;
    private IReadOnlyList<FormulaBuilderChoice> choices;
    private FormulaFunction? function;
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
}
