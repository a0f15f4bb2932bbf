/*
 * A typed view parameter, optionally tied to a trait; its name can be changed, and its value is
 * set per perspective.
 */
namespace Tachyon.Services.Views;

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Tachyon.Data;

public interface IViewParameter : INotifyPropertyChanged, INotifyPropertyChanging
{
    DataType DataType { get; }

    Guid Id { get; }

    string Name { get; }

    Guid? TraitId { get; }

    IView View { get; }

    Task<bool> UpdateNameAsync(string name);
}
