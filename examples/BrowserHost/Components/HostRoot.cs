using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Tachyon.BrowserHost.Platform;
using Tachyon.Client.Components;

namespace Tachyon.BrowserHost.Components;

/// <summary>
/// Shows the UI's root component (<see cref="Routes"/>) in a circuit, and hands the circuit's dispatcher to its
/// <see cref="BrowserDispatcher"/>.
/// </summary>
public sealed class HostRoot : IComponent
{
    RenderHandle renderHandle;

    [Inject] BrowserDispatcher Dispatcher { get; set; } = default!;

    public void Attach(RenderHandle renderHandle)
    {
        this.renderHandle = renderHandle;
        Dispatcher.Dispatcher = renderHandle.Dispatcher;
    }

    public Task SetParametersAsync(ParameterView parameters)
    {
        renderHandle.Render(Render);
        return Task.CompletedTask;
    }

    static void Render(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Routes>(0);
        builder.CloseComponent();
    }
}
