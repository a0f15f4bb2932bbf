// Stands in for MudBlazor.Markdown's MudMarkdown, which no registry here serves: the markdown in Value is turned into
// HTML by Markdig (raw HTML in it is not passed through) and shown inside a MudText.
using Markdig;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MudBlazor;

/// <summary>Shows markdown text as formatted HTML.</summary>
public class MudMarkdown : ComponentBase
{
    static readonly MarkdownPipeline pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().DisableHtml().Build();

    /// <summary>The markdown to show.</summary>
    [Parameter] public string? Value { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, nameof(MudText.Typo), Typo.body1);
        builder.AddComponentParameter(2, nameof(MudText.Class), "mud-markdown-body");
        builder.AddAttribute(3, nameof(MudText.ChildContent), (RenderFragment)(content => content.AddMarkupContent(4, Markdown.ToHtml(Value ?? "", pipeline))));
        builder.CloseComponent();
    }
}
