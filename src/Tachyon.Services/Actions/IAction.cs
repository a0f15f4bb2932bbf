/*
 * An action: its id, name, optional predicate, entity scope, target and ordered writes, with
 * change notification.
 */
using System.ComponentModel;
using Tachyon.Data;

namespace Tachyon.Services.Actions;

public interface IAction : INotifyPropertyChanged, INotifyPropertyChanging
{
    Guid Id { get; }
    string Name { get; }
    IFormulaNode? Predicate { get; }
    IEntityScope Scope { get; }
    ActionTarget Target { get; }
    IReadOnlyList<ActionWrite> Writes { get; }
}
