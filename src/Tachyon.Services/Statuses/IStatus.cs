/*
 * A named status definition: a value formula, a visibility formula, an optional display data type
 * and default alerting.
 */
namespace Tachyon.Services.Statuses;

using System;
using System.ComponentModel;
using Tachyon.Data;

public interface IStatus : INotifyPropertyChanged, INotifyPropertyChanging
{
    DataType? DisplayDataType { get; }

    IFormulaNode Formula { get; }

    Guid Id { get; }

    bool IsAlertingByDefault { get; }

    string Name { get; }

    IFormulaNode Visibility { get; }
}
