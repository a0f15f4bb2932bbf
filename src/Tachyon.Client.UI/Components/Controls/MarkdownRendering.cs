using Markdig;
using Markdig.Extensions.Tables;
using Markdig.Renderers.Html;
using Markdig.Renderers.Html.Inlines;

namespace Tachyon.Client.Components.Controls;

public static class MarkdownRendering
{
	static readonly MarkdownPipeline pipeline;

	static MarkdownRendering()
	{
		// HTML is disabled so raw tags in markdown are not passed through.
		var builder = new MarkdownPipelineBuilder()
			.UseAdvancedExtensions() // tables, footnotes, abbreviations, emojis, media links, figures, citations, etc.
			.DisableHtml(); // ignore any HTML in the MD
		// Built once and shared, since building a pipeline per render would repeat the same work.
		pipeline = builder.Build();
	}

	public static MarkdownPipeline Pipeline => pipeline;
}
