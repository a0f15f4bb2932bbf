/*
 * A view column whose display formula computes each entry's value, with the data type it yields
 * when known.
 */
namespace Tachyon.Services.Views;

using System;
using System.Threading.Tasks;
using Tachyon.Data;

public interface IViewColumn : IDisposable
{
    IFormulaNode Display { get; }

    DataType? DisplayDataType { get; }

    Guid Id { get; }

    string Name { get; }

    IView View { get; }

    ValueTask TerminateAsync();

    Task<bool> UpdateAsync(string name, IFormulaNode display);
}
