using System.Collections.ObjectModel;
using System.ComponentModel;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
///   Provides a contract for editing a formula as a structure rather than as text.
/// </summary>
public interface IFormulaBuilder : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the check of the current formula.
    /// </summary>
    FormulaCheck Check { get; }

    /// <summary>
    ///   Gets the current formula.
    /// </summary>
    IFormulaNode? Formula { get; }

    /// <summary>
    ///   Gets a value indicating whether the current structure fills every slot.
    /// </summary>
    bool IsComplete { get; }

    /// <summary>
    ///   Gets a value indicating whether a formula is required.
    /// </summary>
    bool IsRequired { get; }

    /// <summary>
    ///   Gets a value indicating whether the current formula is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    ///   Gets the root slot.
    /// </summary>
    IFormulaBuilderSlot Root { get; }

    /// <summary>
    ///   Gets a description of the specified function.
    /// </summary>
    string DescribeFunction(FormulaFunction formulaFunction);
}

/// <summary>
///   Provides a contract for a slot in a formula builder.
/// </summary>
public interface IFormulaBuilderSlot : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    ///   Gets the arguments of a function slot.
    /// </summary>
    ReadOnlyObservableCollection<IFormulaBuilderSlot> Arguments { get; }

    /// <summary>
    ///   Gets the builder containing the slot.
    /// </summary>
    IFormulaBuilder Builder { get; }

    /// <summary>
    ///   Gets a value indicating whether a trailing argument can be added.
    /// </summary>
    bool CanAddArgument { get; }

    /// <summary>
    ///   Gets a value indicating whether the last argument of a variadic function can be removed.
    /// </summary>
    bool CanRemoveArgument { get; }

    /// <summary>
    ///   Gets the check of the part of the formula the slot holds.
    /// </summary>
    FormulaCheck Check { get; }

    /// <summary>
    ///   Gets the choices offered for the slot.
    /// </summary>
    IReadOnlyList<FormulaBuilderChoice> Choices { get; }

    /// <summary>
    ///   Gets the function of a function slot, or <see langword="null" /> if the slot is not a function.
    /// </summary>
    FormulaFunction? Function { get; }

    /// <summary>
    ///   Gets the kind of the slot.
    /// </summary>
    FormulaBuilderSlotKind Kind { get; }

    /// <summary>
    ///   Gets the value of a leaf slot.
    /// </summary>
    IFormulaNode? Leaf { get; }

    /// <summary>
    ///   Gets the names the function’s parameters may be given for this slot.
    /// </summary>
    IReadOnlyList<string> ParameterNames { get; }

    /// <summary>
    ///   Gets the slot containing this slot.
    /// </summary>
    IFormulaBuilderSlot? Parent { get; }

    /// <summary>
    ///   Gets the position of the slot within its parent.
    /// </summary>
    int Position { get; }

    /// <summary>
    ///   Determines whether a node could occupy the slot.
    /// </summary>
    bool Accepts(IFormulaNode node);

    /// <summary>
    ///   Adds a trailing argument to the function.
    /// </summary>
    void AddArgument();

    /// <summary>
    ///   Applies a choice to the slot.
    /// </summary>
    void Choose(FormulaBuilderChoice choice);

    /// <summary>
    ///   Empties the slot.
    /// </summary>
    void Clear();

    /// <summary>
    ///   Removes the last argument of the function.
    /// </summary>
    void RemoveArgument();

    /// <summary>
    ///   Places a node in the slot, replacing what was there.
    /// </summary>
    void Set(IFormulaNode node);
}
