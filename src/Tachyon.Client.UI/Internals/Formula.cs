using System.Collections.Concurrent;
using BlazorMonaco;
using BlazorMonaco.Editor;
using BlazorMonaco.Languages;
using Humanizer;
using Microsoft.JSInterop;
using Tachyon.Client.Components.Controls;
using Tachyon.Services.Formulas;

namespace Tachyon.Client.Internals;

/// <summary>
/// The formula language in the Monaco editor: its name, its theme, the completions it offers (from each editor's
/// IFormulaText) and the markers of a parse's diagnostics.
/// </summary>
static class Formula
{
    public const string Language = "tachyonformula";

    public const string Theme = "vs";

    /// <summary>
    /// The open formula editors by the id that names their model, so the completion provider finds the text it completes.
    /// </summary>
    public static ConcurrentDictionary<string, FormulaTextEditor> Editors { get; } = new();

    /// <summary>
    /// Registers the language and its completion provider with Monaco (once for each page) and returns the theme
    /// to use.
    /// </summary>
    public static async Task<string> RegisterLanguageAsync(IJSRuntime jsRuntime, string theme)
    {
        if (await jsRuntime.InvokeAsync<bool>("Tachyon.Formulas.registerLanguage", Language))
            await BlazorMonaco.Languages.Global.RegisterCompletionItemProvider(jsRuntime, Language, new CompletionItemProvider(["(", "[", "#", "@", ",", " "], (modelUri, position, context) => Task.FromResult(ProvideCompletionItems(modelUri, position, context)), Task.FromResult));
        return theme;
    }

    static CompletionList ProvideCompletionItems(string modelUri, Position position, CompletionContext context)
    {
        if (Editors.FirstOrDefault(pair => modelUri.Contains(pair.Key, StringComparison.Ordinal)).Value is not { } editor)
            return new() { Suggestions = [] };
        var text = editor.CurrentText;
        var offset = OffsetOf(text, position.LineNumber, position.Column);
        return new()
        {
            Suggestions = [.. editor.Complete(offset).Select(completion =>
            {
                var (startLine, startColumn) = PositionOf(text, completion.Start);
                var (endLine, endColumn) = PositionOf(text, completion.Start + completion.Length);
                return new CompletionItem
                {
                    LabelAsString = completion.Label,
                    InsertText = completion.InsertText,
                    Kind = completion.Kind switch
                    {
                        FormulaBuilderChoiceKind.Function => CompletionItemKind.Function,
                        FormulaBuilderChoiceKind.Parameter => CompletionItemKind.Variable,
                        FormulaBuilderChoiceKind.Trait => CompletionItemKind.Field,
                        FormulaBuilderChoiceKind.Entity => CompletionItemKind.Reference,
                        FormulaBuilderChoiceKind.Literal => CompletionItemKind.Value,
                        _ => CompletionItemKind.Keyword
                    },
                    DocumentationAsString = completion.Description,
                    RangeAsObject = new BlazorMonaco.Range(startLine, startColumn, endLine, endColumn)
                };
            })]
        };
    }

    /// <summary>
    /// The marker Monaco shows for a diagnostic of the text.
    /// </summary>
    public static MarkerData ToMarker(string text, FormulaTextDiagnostic diagnostic)
    {
        var (startLine, startColumn) = PositionOf(text, diagnostic.Start);
        var (endLine, endColumn) = PositionOf(text, diagnostic.Start + Math.Max(diagnostic.Length, 1));
        return new() { Severity = MarkerSeverity.Error, Message = Describe(text, diagnostic), StartLineNumber = startLine, StartColumn = startColumn, EndLineNumber = endLine, EndColumn = endColumn };
    }

    /// <summary>
    /// A diagnostic as a person reads it: its kind, and the text it is about.
    /// </summary>
    public static string Describe(string text, FormulaTextDiagnostic diagnostic)
    {
        var start = Math.Clamp(diagnostic.Start, 0, text.Length);
        var about = text.Substring(start, Math.Clamp(diagnostic.Length, 0, text.Length - start));
        return about.Length > 0 ? $"{diagnostic.Kind.Humanize()}: “{about}”" : diagnostic.Kind.Humanize();
    }

    static int OffsetOf(string text, int lineNumber, int column)
    {
        var offset = 0;
        for (var line = 1; line < lineNumber && offset < text.Length; line++)
            offset = text.IndexOf('\n', offset) is var next and >= 0 ? next + 1 : text.Length;
        return Math.Min(offset + column - 1, text.Length);
    }

    static (int LineNumber, int Column) PositionOf(string text, int offset)
    {
        offset = Math.Clamp(offset, 0, text.Length);
        var lineStart = text.LastIndexOf('\n', Math.Max(offset - 1, 0)) is var previous and >= 0 && previous < offset ? previous + 1 : 0;
        return (text[..lineStart].Count(character => character == '\n') + 1, offset - lineStart + 1);
    }
}
