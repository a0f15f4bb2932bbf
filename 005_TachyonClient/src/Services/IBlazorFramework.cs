using Autofac;
using MudBlazor;
using System.ComponentModel;

namespace Tachyon.Client.Services;

public interface IBlazorFramework : INotifyPropertyChanged
{
    Breakpoint Breakpoint { get; }

    ILifetimeScope? MainLayoutLifetimeScope { get; set; }

    ViewportSize ViewportSize { get; set; }
}
