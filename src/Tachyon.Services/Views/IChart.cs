/*
 * A chart drawn from a view perspective under a definition; it holds the computed data, raises
 * change events and can be written as CSV.
 */
namespace Tachyon.Services.Views;

using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Tachyon.Data;

public interface IChart : IDisposable, INotifyPropertyChanged, INotifyPropertyChanging
{
    ChartData Data { get; }

    ChartDefinition Definition { get; }

    IViewPerspective Perspective { get; }

    Task WriteCsvAsync(TextWriter writer);
}
