/*
 * Declares two component parameters, set by the parent through Blazor binding: a preset
 * attribution and a read-only list of preset ancestors.
 */
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using Tachyon.Data;

namespace Tachyon.Client.Components.Controls;

/// <summary>
/// Both parameters may be null.
/// </summary>
public partial class PresetByline : ComponentBase
{
	[Parameter]
	public PresetAttribution? Author { get; set; }

	[Parameter]
	public IReadOnlyList<PresetAncestor>? BasedOn { get; set; }
}
