/*
 * After every render, passes the container to Tachyon.hookDetailsContainer once the element has
 * been captured. When a scroll was requested, it also scrolls the container into the nearest
 * visible position.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tachyon.Client.Components.Controls;

public partial class PresetChoices : ComponentBase
{
	ElementReference container;
	bool isExpanded;
	bool isScrollingIntoView;

	[Parameter]
	public IReadOnlyList<string>? Choices { get; set; }

	[Inject]
	IJSRuntime JSRuntime { get; set; } = default!;

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);
		if (container.Id is not null)
			await JSRuntime.InvokeVoidAsync("Tachyon.hookDetailsContainer", container);
		if (isScrollingIntoView)
		{
			// Cleared before the call so that a render during the scroll does not repeat it.
			isScrollingIntoView = false;
			await JSRuntime.InvokeVoidAsync("Tachyon.scrollIntoView", container, "auto", "nearest");
		}
	}
}
