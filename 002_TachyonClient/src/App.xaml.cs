using MudBlazor;
using Autofac;
using MudBlazor.Markdown;
using Tachyon.Client.Services;
using Tachyon.Client.UI;
using Tachyon.Services;
using Tachyon.Services.Exporter;
using Tachyon.Services.Markdown;
using Tachyon.Services.Updater;
using Tachyon.Services.ViewSystem;
using Tachyon.Services.WorkItemSubmission;
using AlertDefinition = Tachyon.Data.AlertDefinition;
using AlertSnoozeDuration = Tachyon.Data.AlertSnoozeDuration;

namespace Tachyon.Client;

/// <summary>
/// The .NET Multi-platform App UI application class.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Owns the resolved services; disposing it releases them.
    /// </summary>
    private readonly ILifetimeScope lifetimeScope;
}
