using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using MudBlazor;
using System.Threading.Tasks;
using Tachyon.Client.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Components.Controls;

public partial class HelpButton : ComponentBase
{
	[Parameter]
	public string? Address { get; set; }

	[Inject]
	IAppShell AppShell { get; set; } = default!;

	[Inject]
	ILogger<HelpButton> Logger { get; set; } = default!;

	[Parameter]
	public Size Size { get; set; } = Size.Medium;

	[Parameter]
	public string? Style { get; set; }

	[Parameter]
	public string? Text { get; set; }

	async Task HandleOnClickAsync()
	{
		// A null Address opens the help pages' first page; any failure to open is logged with the
		// address.
		if (!await AppShell.OpenUrlAsync(EpiforgeLinks.GetHelpUrl(Address ?? "")))
			Logger.LogError("{Uri} could not be opened", Address);
	}
}
