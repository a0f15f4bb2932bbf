/*
 * Hosts a Monaco code editor for formula text. Once the editor has initialized, it gets a model
 * built from Value and is registered in Formula.Editors under its editorId. Each content change is
 * parsed by Text, the diagnostics are shown as editor markers, and the text with its parse is
 * reported through OnParsed. Disposal removes the markers, the registration, the model and the
 * .NET object reference.
 */
using BlazorMonaco.Editor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;
using Tachyon.Client.Internals;
using Tachyon.Data;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Controls;

public partial class FormulaTextEditor : ComponentBase, IAsyncDisposable
{
	/// <summary>
	/// Markers are set and removed under this owner name.
	/// </summary>
	const string markerOwner = "tachyon-formula";

	StandaloneCodeEditor? editor;
	/// <summary>
	/// Unique per instance, a GUID in N format of 32 hex digits. It is the key in Formula.Editors
	/// and the base of the model URI.
	/// </summary>
	readonly string editorId = $"monaco-{Guid.NewGuid():N}";
	bool isDisposed;
	/// <summary>
	/// Stays null until the model exists. While it is null, ParseAsync sets no markers and
	/// DisposeAsync skips the model teardown.
	/// </summary>
	string? modelUri;
	DotNetObjectReference<FormulaTextEditor>? reference;
	string? theme;

	[Parameter]
	public FormulaLabels Labels { get; set; } = default!;

	[Parameter]
	public EventCallback<(string? input, FormulaTextParse parse)> OnParsed { get; set; }

	[Parameter]
	public IFormulaText? Text { get; set; }

	[Parameter]
	public string? Value { get; set; }

	[Inject]
	IJSRuntime JSRuntime { get; set; } = default!;

	public async ValueTask DisposeAsync()
	{
		isDisposed = true;
		if (editor is not null)
		{
			// An InvalidOperationException here is swallowed so that disposal still reaches the
			// model and the reference.
			try
			{
				await BlazorMonaco.Editor.Global.RemoveAllMarkers(JSRuntime, markerOwner);
				editor.Dispose();
			}
			catch (InvalidOperationException) { }
		}
		if (modelUri is not null)
		{
			Formula.Editors.TryRemove(editorId, out _);
			// A JSDisconnectedException is ignored because the JS side is already gone.
			try { await (await BlazorMonaco.Editor.Global.GetModel(JSRuntime, modelUri)).DisposeModel(); }
			catch (JSDisconnectedException) { }
			modelUri = null;
		}
		reference?.Dispose();
		reference = null;
	}

	async Task HandleOnDidChangeModelContentAsync(ModelContentChangedEvent modelContentChangedEvent)
	{
		var value = await editor!.GetValue();
		if (value is not null)
			await ParseAsync(value);
	}

	async Task HandleOnDidInitAsync()
	{
		// The text starts from Value; without one the editor starts empty.
		var initialValue = Value;
		// For example, an editorId of monaco-abc gives the URI monaco-abc.tachyonformula.
		var uri = $"{editorId}.tachyonformula";
		var model = await BlazorMonaco.Editor.Global.CreateModel(JSRuntime, initialValue ?? "", Formula.Language, uri);
		modelUri = model.Uri;
		// Registered under the same key that DisposeAsync removes.
		Formula.Editors[editorId] = this;
		await editor!.SetModel(model);
		// Parses the initial text once, so the markers and OnParsed reflect it before any edit.
		var value = await editor.GetValue();
		if (value is not null)
			await ParseAsync(value);
		StateHasChanged();
	}

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		theme = Formula.Theme;
		theme = await Formula.RegisterLanguageAsync(JSRuntime, theme);
		reference ??= DotNetObjectReference.Create(this); // ??= allows this method to run multiple times while only ever allocating one reference object
	}

	async Task ParseAsync(string value)
	{
		text = value;
		// Text must be set before this point. Formula.ToMarker gets the full text so it can place
		// each diagnostic.
		var parse = Text!.Parse(value);
		diagnostics = parse.Diagnostics;
		if (modelUri is not null)
		{
			try { await BlazorMonaco.Editor.Global.SetModelMarkers(JSRuntime, await BlazorMonaco.Editor.Global.GetModel(JSRuntime, modelUri), markerOwner, [.. parse.Diagnostics.Select(diagnostic => Formula.ToMarker(value, diagnostic))]); }
			catch (JSDisconnectedException) { }
		}
		// Reports the text parsed with the parse.
		await OnParsed.InvokeAsync((value, parse));
	}
}
