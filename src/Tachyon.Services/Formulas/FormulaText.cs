/*
 * Converts formula text to formula trees and back, and gives completions and call signatures for a
 * caret in the text. Parse sends text through Tokenize, then Parser into syntax records, then
 * Bind, which resolves words, names and literals into bound records but keeps numbers and bare
 * scope-or-subject keywords as candidate lists. Choose then builds and checks each combination of
 * candidates and keeps the best, and Diagnose maps the check's faults back to spans of the text.
 * Complete and GetSignature reuse the same tokenizer and parser, but they only read the frame
 * stack the parser records at the caret. Format writes nodes in the notation the tokenizer reads,
 * and names are looked up through a NameTable that is filled lazily, one built-in type at a time.
 */
using System.Buffers;
using System.Globalization;
using System.Collections.Immutable;
using System.Numerics;
using System.Text.RegularExpressions;
using Tachyon.Data;

namespace Tachyon.Services.Formulas;

/// <summary>
/// Turns typed text into formula trees. It tokenizes, parses into syntax, binds names and numbers,
/// then picks among the candidate readings.
/// </summary>
public class FormulaText : IFormulaText
{
    /// <summary>
    /// Caps how many candidate combinations are tried one by one. For example, four ambiguous
    /// numbers with eight candidates each give 8^4 = 4096 combinations.
    /// </summary>
    const int exhaustiveCombinationLimit = 4096;
    /// <summary>
    /// Keyword before # for a list trait's values. With only a trait after it, Bind makes a trait
    /// entity scope. Format also writes a list value as this keyword, the list trait and the
    /// bracketed value name, joined by #.
    /// </summary>
    const string listScopeKeyword = "ListValues";
    /// <summary>
    /// Keyword before # that Bind reads as a trait subject for the trait that follows, and that
    /// Format writes back for such subjects.
    /// </summary>
    const string listSubjectKeyword = "ListValueTraits";
    /// <summary>
    /// Boolean words match without regard to case, so "yes" and "TRUE" are both accepted.
    /// </summary>
    static readonly IReadOnlyDictionary<string, bool> booleanWords = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase)
    {
        ["False"] = false,
        ["No"] = false,
        ["True"] = true,
        ["Yes"] = true
    };
    /// <summary>
    /// These are the scope types offered as completions; subject types are left out of this list.
    /// </summary>
    static readonly IReadOnlyList<BuiltInType> completedScopeTypes =
    [
        BuiltInType.Person,
        BuiltInType.WorkItem,
        BuiltInType.Assignment,
        BuiltInType.TimeSlice,
        BuiltInType.Trait,
        BuiltInType.ListValue
    ];
    /// <summary>
    /// Accepts only a four-digit year with two-digit month and day, such as 2024-03-05. Calendar
    /// validity is checked elsewhere.
    /// </summary>
    static readonly Regex dateRegex = new(@"^(?<year>\d{4})-(?<month>\d{2})-(?<day>\d{2})$", RegexOptions.CultureInvariant);
    /// <summary>
    /// Keyword for each built-in entity type. Format writes it before # and Bind reads it back
    /// through entityTypesByKeyword. Its values come from the same FormulaBuilder calls as
    /// scopeKeywords and subjectKeywords, so all three tables map each type to the same word.
    /// </summary>
    static readonly IReadOnlyDictionary<BuiltInType, string> entityKeywords = new Dictionary<BuiltInType, string>
    {
        [BuiltInType.Person] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Person),
        [BuiltInType.WorkItem] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.WorkItem),
        [BuiltInType.Assignment] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Assignment),
        [BuiltInType.TimeSlice] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.TimeSlice),
        [BuiltInType.Trait] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Trait),
        [BuiltInType.ListValue] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ListValue)
    };
    /// <summary>
    /// Built by inverting entityKeywords. ToDictionary throws if two types share a keyword under
    /// the case-insensitive comparer, so keywords must be unique regardless of case.
    /// </summary>
    static readonly IReadOnlyDictionary<string, BuiltInType> entityTypesByKeyword =
        entityKeywords.ToDictionary(keyword => keyword.Value, keyword => keyword.Key, StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Function names come from FormulaBuilder.GetIdentifier and match without regard to case.
    /// ToDictionary throws when the type is initialized if two functions share an identifier that
    /// differs only in case.
    /// </summary>
    static readonly IReadOnlyDictionary<string, FormulaFunction> functionsByName =
        Enum.GetValues<FormulaFunction>().ToDictionary(FormulaBuilder.GetIdentifier, StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Names come from the enum member names, so renaming a member changes the text users must
    /// type.
    /// </summary>
    static readonly IReadOnlyDictionary<string, IntrinsicValue> intrinsicValuesByName =
        Enum.GetValues<IntrinsicValue>().ToDictionary(value => value.ToString(), StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Lets the words Infinity and NaN stand in for the matching double values. Negative infinity
    /// has its own token kind.
    /// </summary>
    static readonly IReadOnlyDictionary<string, double> nonFiniteWords = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
    {
        ["Infinity"] = double.PositiveInfinity,
        ["NaN"] = double.NaN
    };
    /// <summary>
    /// The CLR numeric types a number literal can be read as.
    /// </summary>
    static readonly IReadOnlyList<Type> numericTypes =
    [
        typeof(sbyte),
        typeof(byte),
        typeof(short),
        typeof(ushort),
        typeof(int),
        typeof(uint),
        typeof(long),
        typeof(ulong),
        typeof(BigInteger),
        typeof(nint),
        typeof(nuint),
        typeof(float),
        typeof(double),
        typeof(decimal),
        typeof(Half)
    ];
    /// <summary>
    /// Written by Format for built-in entity scopes, and offered by Complete with the EntityScope
    /// kind.
    /// </summary>
    static readonly IReadOnlyDictionary<BuiltInType, string> scopeKeywords = new Dictionary<BuiltInType, string>
    {
        [BuiltInType.Person] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Person),
        [BuiltInType.WorkItem] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.WorkItem),
        [BuiltInType.Assignment] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Assignment),
        [BuiltInType.TimeSlice] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.TimeSlice),
        [BuiltInType.Trait] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Trait),
        [BuiltInType.ListValue] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ListValue)
    };
    /// <summary>
    /// Because scopeKeywords and subjectKeywords are built from the same calls, any word found here
    /// is also found in subjectTypesByKeyword. Bind then keeps both readings as candidates and
    /// leaves the choice to Choose.
    /// </summary>
    static readonly IReadOnlyDictionary<string, BuiltInType> scopeTypesByKeyword =
        scopeKeywords.ToDictionary(keyword => keyword.Value, keyword => keyword.Key, StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Written by Format for built-in trait subjects, and offered by Complete with the Subject
    /// kind.
    /// </summary>
    static readonly IReadOnlyDictionary<BuiltInType, string> subjectKeywords = new Dictionary<BuiltInType, string>
    {
        [BuiltInType.Person] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Person),
        [BuiltInType.WorkItem] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.WorkItem),
        [BuiltInType.Assignment] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Assignment),
        [BuiltInType.TimeSlice] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.TimeSlice),
        [BuiltInType.Trait] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.Trait),
        [BuiltInType.ListValue] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ListValue)
    };
    /// <summary>
    /// Bind reads a bare keyword only when both this table and scopeTypesByKeyword know it.
    /// </summary>
    static readonly IReadOnlyDictionary<string, BuiltInType> subjectTypesByKeyword =
        subjectKeywords.ToDictionary(keyword => keyword.Value, keyword => keyword.Key, StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Accepts [d.]h:mm:ss[.f]. For example, 1.02:03:04.5 means one day, 2 hours, 3 minutes and 4.5
    /// seconds. Days take up to 7 digits, and the fraction up to 7 digits, which is 100 ns ticks.
    /// </summary>
    static readonly Regex timeSpanRegex = new(@"^(?:(?<days>\d{1,7})\.)?(?<hours>\d{1,2}):(?<minutes>\d{2}):(?<seconds>\d{2})(?:\.(?<fraction>\d{1,7}))?$", RegexOptions.CultureInvariant);
    /// <summary>
    /// Gives the time zone that ReadMoment and FormatMoment use to tie date-only text to local
    /// midnight.
    /// </summary>
    readonly IClock clock;
    /// <summary>
    /// Checks each candidate tree in Choose, and finds the mismatched argument in Diagnose.
    /// </summary>
    readonly FormulaChecker formulaChecker;
    readonly FormulaTextOptions options;
    /// <summary>
    /// Supplies the function overloads and descriptions used by completion, signatures and GetFit.
    /// Each use dereferences it with !.
    /// </summary>
    readonly IRuntimeFormulaFunctionCatalog? runtimeFormulaFunctionCatalog;
    /// <summary>
    /// Holds the names from the options, cached per built-in type.
    /// </summary>
    readonly NameTable names;

    /// <summary>
    /// Reads and writes formulas as text in the context the options give; dates without a time are
    /// taken in the clock's time zone.
    /// </summary>
    public FormulaText(FormulaTextOptions options, FormulaChecker formulaChecker, IClock clock, IRuntimeFormulaFunctionCatalog runtimeFormulaFunctionCatalog)
    {
        this.options = options;
        this.formulaChecker = formulaChecker;
        this.clock = clock;
        this.runtimeFormulaFunctionCatalog = runtimeFormulaFunctionCatalog;
        // The name table reads options.Names only when a type's names are first asked for, not
        // here.
        names = new(options.Names);
    }

    /// <inheritdoc/>
    public IReadOnlyList<FormulaTextCompletion> Complete(string text, int position)
    {
        var tokens = Tokenize(text);
        // The caret is passed so that the parser records the open calls and quotes there.
        // Diagnostics are off because only that frame stack is needed, and errors later in the
        // text do not matter.
        var parser = new Parser(tokens, position, false, DecimalLiteral);
        parser.Parse();
        // Picks the last token that the caret is inside or just after (Start < position <= End). A
        // caret before a token's first character, or in whitespace, touches none. For example, in
        // "Sum(Ab" a caret at 6 touches the identifier "Ab", which spans 4 to 6.
        var touched = tokens.FindLastIndex(token => token.Start < position && position <= token.End);
        // A caret in a bracketed name, closed or still open, completes names. The prefix runs from
        // just after the opening [ to the caret, cut at the token's end, and a doubled ]] is read
        // as one ].
        if (touched >= 0 && tokens[touched] is { Kind: TokenKind.Name } or { Error: FormulaTextDiagnosticKind.UnterminatedName })
            return CompleteName(tokens, touched, text[(tokens[touched].Start + 1)..Math.Max(tokens[touched].Start + 1, Math.Min(position, tokens[touched].End))].Replace("]]", "]"));
        // By default a completion inserts at the caret and nothing typed filters it.
        var (start, prefix) = (position, string.Empty);
        // In an identifier, the text from its start to the caret is the prefix and the whole
        // identifier is replaced. So with the caret after "Su" in "Sum", choices are filtered on
        // "Su" and then replace all of "Sum".
        if (touched >= 0 && tokens[touched].Kind is TokenKind.Identifier)
            (start, prefix) = (tokens[touched].Start, text[tokens[touched].Start..position]);
        else if (touched >= 0 && tokens[touched].Kind is not (TokenKind.OpenParenthesis or TokenKind.Comma or TokenKind.OpenBrace))
            return [];
        // The replaced length covers the rest of an identifier past the caret, or nothing when
        // inserting.
        var length = touched >= 0 && tokens[touched].Kind is TokenKind.Identifier ? tokens[touched].End - start : 0;
        // With no cursor the frame list is empty, and GetFit then judges each choice against the
        // root type.
        var fits = GetFit(parser.Cursor?.Frames ?? []);
        var completions = new List<FormulaTextCompletion>();
        // Offer keeps a choice only when its label starts with the prefix, ignoring case, and it
        // fits the slot at the caret.
        void Offer(FormulaBuilderChoiceKind kind, string label, string insertText, Type? type, BuiltInType? entityType = null, string? description = null, Guid? listTraitId = null)
        {
            if (label.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && fits(kind, type, entityType))
                completions.Add(new() { Kind = kind, Label = label, InsertText = insertText, Start = start, Length = length, EntityType = entityType, Description = description, ListTraitId = listTraitId });
        }
        // A function is offered when some overload takes its return type from a parameter, which
        // cannot be judged yet, or when its declared return type fits. It inserts the name and an
        // opening parenthesis.
        foreach (var (name, function) in functionsByName)
            if (runtimeFormulaFunctionCatalog!.FormulaFunctionOverloadsByFunction.GetValueOrDefault(function, []).Any(overload => overload.ReturnTypeFromParameter is not null || fits(FormulaBuilderChoiceKind.Function, overload.ReturnType, FormulaChecker.GetEntityType(overload.DataType))))
                Offer(FormulaBuilderChoiceKind.Function, name, $"{name}(", null, null, runtimeFormulaFunctionCatalog.FormulaFunctionDescriptions.GetValueOrDefault(function));
        // Intrinsic values are offered with the value type and entity type that FormulaChecker
        // gives them.
        foreach (var (name, intrinsicValue) in intrinsicValuesByName)
            Offer(FormulaBuilderChoiceKind.IntrinsicValue, name, name, FormulaChecker.GetIntrinsicValueType(intrinsicValue).Type, FormulaChecker.GetIntrinsicValueType(intrinsicValue).EntityType);
        // Each scope type is offered twice, as an entity scope and as a subject. The labels are
        // the same, so only the differing kinds keep both through the DistinctBy below.
        foreach (var type in completedScopeTypes)
        {
            Offer(FormulaBuilderChoiceKind.EntityScope, scopeKeywords[type], scopeKeywords[type], typeof(IEntityScope), type);
            Offer(FormulaBuilderChoiceKind.Subject, subjectKeywords[type], subjectKeywords[type], typeof(ITraitSubject), type);
        }
        // Only True and False are offered here, though Bind also accepts Yes and No.
        foreach (var word in new[] { "True", "False" })
            Offer(FormulaBuilderChoiceKind.Literal, word, word, typeof(bool));
        // Traits insert their bracketed name. A trait whose data type the context does not know is
        // offered with a null type.
        foreach (var name in names.GetNames(BuiltInType.Trait))
            Offer(FormulaBuilderChoiceKind.Trait, name.Name, Bracket(name.Name), options.Context.GetTraitDataType(name.Id) is { } dataType ? FormulaChecker.GetValueType(dataType) : null);
        // Parameters are the names listed for no built-in type that also appear in
        // options.Parameters. They insert @ followed by the bracketed name.
        foreach (var name in names.GetNames(null))
            if (options.Parameters.TryGetValue(name.Id, out var dataType))
                Offer(FormulaBuilderChoiceKind.Parameter, name.Name, "@" + Bracket(name.Name), FormulaChecker.GetValueType(dataType));
        // Choices with the same kind and label keep only the first, and the rest are sorted by
        // label, ignoring case.
        return [.. completions.DistinctBy(completion => (completion.Kind, completion.Label)).OrderBy(completion => completion.Label, StringComparer.OrdinalIgnoreCase)];
    }

    /// <inheritdoc/>
    public string Format(IFormulaNode formula) => formula switch
    {
        FormulaFunctionCallNode { FormulaFunction: var function, Parameters: [FormulaGuidNode { BuiltInType: null, Guid: var parameterId }] } when FormulaPatternHole.ParameterFunctions.Values.Contains(function) && names.GetName(null, parameterId) is { } name => "@" + Bracket(name),
        FormulaFunctionCallNode call => $"{FormulaBuilder.GetIdentifier(call.FormulaFunction)}({string.Join(", ", call.Parameters.Select(Format))})",
        FormulaBooleanNode { Value: var value } => value ? "True" : "False",
        FormulaLongNode { Value: var value } => value.ToString(CultureInfo.InvariantCulture),
        FormulaDoubleNode { Value: var value } => double.IsNaN(value) ? "NaN" : double.IsPositiveInfinity(value) ? "Infinity" : double.IsNegativeInfinity(value) ? "-Infinity"
            : value.ToString("R", CultureInfo.InvariantCulture) is var number && number.Any(character => character is '.' or 'E') ? number : number + ".0",
        FormulaDecimalNode { Value: var value } => value.ToString(CultureInfo.InvariantCulture),
        FormulaStringNode { Value: var value } => $"\"{value.Replace("\"", "\"\"")}\"",
        FormulaDateTimeNode { Value: var value } => FormatMoment(value),
        FormulaDateTimeRangeNode { Start: var start, End: var end } => $"{FormatMoment(start)}/{FormatMoment(end)}",
        FormulaTimeSpanNode { Value: var value } => value.ToString("c", CultureInfo.InvariantCulture),
        FormulaIntrinsicValueNode { Value: var value } => value.ToString(),
        FormulaGuidNode { BuiltInType: BuiltInType.Trait, Guid: var traitId } when names.GetName(BuiltInType.Trait, traitId) is { } name => Bracket(name),
        FormulaGuidNode { BuiltInType: BuiltInType.ListValue, Guid: var id } when names.GetListTraitId(id) is { } listTraitId && names.GetName(BuiltInType.ListValue, id) is { } name => $"{listScopeKeyword}#{FormatTrait(listTraitId)}#{Bracket(name)}",
        FormulaGuidNode { BuiltInType: { } type, Guid: var id } when type is not BuiltInType.ListValue && names.GetName(type, id) is { } name => $"{entityKeywords[type]}#{Bracket(name)}",
        FormulaGuidNode { BuiltInType: { } type, Guid: var id } => $"{entityKeywords[type]}#\"{id}\"",
        FormulaGuidNode { Guid: var id } => $"#\"{id}\"",
        FormulaEntityScopeNode { Value: BuiltInEntityScope scope } => scopeKeywords[scope.BuiltInType],
        FormulaEntityScopeNode { Value: TraitEntityScope scope } => $"{listScopeKeyword}#{FormatTrait(scope.TraitId)}",
        FormulaSubjectNode { Value: BuiltInTraitSubject subject } => subjectKeywords[subject.BuiltInType],
        FormulaSubjectNode { Value: TraitTraitSubject subject } => $"{listSubjectKeyword}#{FormatTrait(subject.TraitId)}",
        FormulaFormulaNode { Value: var quoted } => $"{{{Format(quoted)}}}",
        _ => throw new ArgumentOutOfRangeException(nameof(formula))
    };

    /// <inheritdoc/>
    public FormulaTextSignature? GetSignature(string text, int position)
    {
        // As in Complete, the parse runs only to record the frames at the caret.
        var parser = new Parser(Tokenize(text), position, false, DecimalLiteral);
        parser.Parse();
        // Uses the innermost call that encloses the caret. Outside any call, or inside a call
        // whose name is no known function, there is no signature.
        if (parser.Cursor?.Frames.OfType<CallFrame>().LastOrDefault() is not { } call || !functionsByName.TryGetValue(call.Name.Value!, out var function))
            return null;
        // ArgumentNames has one list of parameter names per overload. ActiveArgument is the index
        // the parser set while reading the argument at the caret, so a caret after "Max(1, " gives
        // 1.
        return new()
        {
            Function = function,
            Description = runtimeFormulaFunctionCatalog!.FormulaFunctionDescriptions.GetValueOrDefault(function) ?? function.ToString(),
            ArgumentNames = [.. runtimeFormulaFunctionCatalog.FormulaFunctionOverloadsByFunction.GetValueOrDefault(function, []).Select(overload => (IReadOnlyList<string>)[.. overload.Parameters.Select(parameter => parameter.Name)])],
            ActiveArgument = call.Index
        };
    }

    /// <inheritdoc/>
    public FormulaTextParse Parse(string text)
    {
        // The caret is set to the end of the text, so the cursor cannot cut the parse short, and
        // the parser keeps its first syntax error.
        var parser = new Parser(Tokenize(text), text.Length, true, DecimalLiteral);
        var syntax = parser.Parse();
        var diagnostics = new List<FormulaTextDiagnostic>();
        // A syntax error stands alone. Only when parsing succeeded yet found nothing, and a
        // formula is required, is UnexpectedEnd reported at the end of the text.
        if (parser.Diagnostic is { } diagnostic)
            diagnostics.Add(diagnostic);
        else if (syntax is null && options.IsRequired)
            diagnostics.Add(new() { Kind = FormulaTextDiagnosticKind.UnexpectedEnd, Start = text.Length });
        IFormulaNode? formula = null;
        FormulaCheck? check = null;
        // Bind reports into the same list. A reading is chosen and checked only when neither
        // parsing nor binding left any diagnostic.
        if (syntax is not null && Bind(syntax, diagnostics) is { } bound && diagnostics.Count == 0)
        {
            // Choose returns the best of the candidate readings together with its check.
            var option = Choose(bound);
            (formula, check) = (option.Node, option.Check);
            // Diagnose adds the chosen reading's faults, each placed at the text it came from.
            Diagnose(bound, check, diagnostics);
            // A result type the root does not accept is marked over the whole formula.
            if (!FitsRoot(check))
                diagnostics.Add(new() { Kind = FormulaTextDiagnosticKind.WrongResultType, Start = syntax.Start, Length = syntax.End - syntax.Start });
        }
        // Diagnostics are ordered by start and then length, so at the same start the shorter span
        // comes first.
        diagnostics.Sort((x, y) => x.Start != y.Start ? x.Start.CompareTo(y.Start) : x.Length.CompareTo(y.Length));
        // With no diagnostics, empty text is valid only when a formula is not required, and it
        // gives a null formula.
        return new() { Formula = formula, Check = check, Diagnostics = diagnostics, IsValid = diagnostics.Count == 0 && (formula is not null || !options.IsRequired) };
    }

    /// <summary>
    /// A decimal is kept as a DecimalLiteral call on its text, so the node carries the literal's
    /// characters as a string argument.
    /// </summary>
    static IFormulaNode DecimalLiteral(string text) =>
        new FormulaFunctionCallNode(FormulaFunction.DecimalLiteral, [new FormulaStringNode(text)]);

    /// <summary>
    /// Doubles each ] so the tokenizer's doubled-close rule reads it back. For example, a]b is
    /// written as [a]]b].
    /// </summary>
    static string Bracket(string name) => $"[{name.Replace("]", "]]")}]";

    /// <summary>
    /// A trait with no name, or with a name shared by other traits, is written as its id in quotes.
    /// Find reads that back by parsing it as a Guid.
    /// </summary>
    string FormatTrait(Guid traitId) =>
        names.GetName(BuiltInType.Trait, traitId) is { } name ? Bracket(name) : $"\"{traitId}\"";

    /// <summary>
    /// A moment at midnight in the clock's time zone is written as its date alone.
    /// </summary>
    string FormatMoment(DateTimeOffset moment) =>
        TimeZoneInfo.ConvertTime(moment, clock.TimeZone) is var local && local.TimeOfDay == TimeSpan.Zero && local.Offset == moment.Offset
            ? local.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            : moment.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture);

    /// <summary>
    /// The result fits when no root type is required, when the check gives no result type, or when
    /// the root type can be assigned from the result type.
    /// </summary>
    bool FitsRoot(FormulaCheck check) =>
        options.RootType is not { } rootType || check.ResultType is not { } resultType || rootType.IsAssignableFrom(resultType);

    /// <summary>
    /// Reads the text of a number token as every numeric type a formula node holds, in the order of
    /// <see cref="numericTypes" />.
    /// </summary>
    static IReadOnlyList<IFormulaNode> ReadNumber(string text) => [.. numericTypes.Select(type =>
        type == typeof(long) && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var integer) ? new FormulaLongNode(integer)
        : type == typeof(double) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real) ? new FormulaDoubleNode(real)
        : type == typeof(decimal) && decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? DecimalLiteral(text)
        : (IFormulaNode?)null).OfType<IFormulaNode>()];

    /// <summary>
    /// Reads a date (midnight in the clock's time zone), a date and time with its offset, a range of
    /// two of those separated by a slash, or a duration.
    /// </summary>
    IFormulaNode? ReadLiteral(string text)
    {
        // Exactly one slash makes a range. Both halves must read as moments, otherwise the whole
        // literal fails.
        if (text.Split('/') is [var from, var to])
            return ReadMoment(from) is { } start && ReadMoment(to) is { } end ? new FormulaDateTimeRangeNode(start, end) : null;
        // Text that is neither a range nor a moment is tried as a duration next.
        if (ReadMoment(text) is { } moment)
            return new FormulaDateTimeNode(moment);
        // A leading minus is removed before matching and applied to the result, so -1:30:00 gives
        // minus 90 minutes.
        var negative = text.StartsWith('-');
        if (timeSpanRegex.Match(negative ? text[1..] : text) is not { Success: true } match)
            return null;
        // The fraction is padded on the right to seven digits and read as 100 ns ticks. For
        // example, .5 becomes 5000000 ticks, which is half a second, and .25 becomes 2500000.
        var duration = new TimeSpan(match.Groups["days"].Success ? int.Parse(match.Groups["days"].Value, CultureInfo.InvariantCulture) : 0, int.Parse(match.Groups["hours"].Value, CultureInfo.InvariantCulture), int.Parse(match.Groups["minutes"].Value, CultureInfo.InvariantCulture), int.Parse(match.Groups["seconds"].Value, CultureInfo.InvariantCulture))
            + TimeSpan.FromTicks(match.Groups["fraction"].Success ? long.Parse(match.Groups["fraction"].Value.PadRight(7, '0'), CultureInfo.InvariantCulture) : 0);
        return new FormulaTimeSpanNode(negative ? -duration : duration);
    }

    DateTimeOffset? ReadMoment(string text)
    {
        // The regex checks only the shape of a date-only value.
        if (dateRegex.Match(text) is { Success: true } match)
        {
            // The exact parse rejects dates that cannot exist, such as a 13th month or a day past
            // the month's end.
            if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return null;
            // The offset is the clock time zone's offset on that date, so the moment is local
            // midnight there, whether or not daylight saving applies.
            return new DateTimeOffset(date, clock.TimeZone.GetUtcOffset(date));
        }
        // Otherwise the text needs a T, hours, minutes and seconds, up to seven optional fraction
        // digits, and an explicit offset such as +01:00.
        return DateTimeOffset.TryParseExact(text, "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out var moment) ? moment : null;
    }

    /// <summary>
    /// Splits text into tokens; a string or name left open runs to the end of the text as an error
    /// token.
    /// </summary>
    static List<Token> Tokenize(string text)
    {
        var tokens = new List<Token>();
        var index = 0;
        while (index < text.Length)
        {
            var character = text[index];
            var start = index;
            // Whitespace only separates tokens and never becomes one.
            if (char.IsWhiteSpace(character))
            {
                ++index;
                continue;
            }
            // An identifier starts with a letter or underscore, then takes letters, digits and
            // underscores.
            if (char.IsLetter(character) || character == '_')
            {
                while (index < text.Length && (char.IsLetterOrDigit(text[index]) || text[index] == '_'))
                    ++index;
                tokens.Add(new() { Kind = TokenKind.Identifier, Start = start, Length = index - start, Value = text[start..index] });
            }
            else if (character == '-' && text.AsSpan(index + 1).StartsWith("Infinity", StringComparison.OrdinalIgnoreCase))
            {
                // "-Infinity" is nine characters and is taken as one token, matched without regard
                // to case.
                index += 9;
                tokens.Add(new() { Kind = TokenKind.NegativeInfinity, Start = start, Length = 9 });
            }
            else if (char.IsAsciiDigit(character) || (character == '-' && index + 1 < text.Length && char.IsAsciiDigit(text[index + 1])))
            {
                // A number starts with a digit, or a minus before a digit. It then takes letters,
                // digits and . : - + /, so one token can hold a timestamp with offset, a range, a
                // duration or an exponent such as 1E+10. Bind decides later which one it is.
                ++index;
                while (index < text.Length && (char.IsAsciiLetterOrDigit(text[index]) || text[index] is '.' or ':' or '-' or '+' or '/'))
                    ++index;
                tokens.Add(new() { Kind = TokenKind.Number, Start = start, Length = index - start, Value = text[start..index] });
            }
            else if (character is '"' or '[')
            {
                // Strings close with " and names with ]. Inside either, the closing character is
                // escaped by doubling it.
                var close = character == '"' ? '"' : ']';
                var value = new System.Text.StringBuilder();
                var isClosed = false;
                ++index;
                while (index < text.Length)
                {
                    if (text[index] == close)
                    {
                        // A doubled closing character adds one copy and reading goes on. For
                        // example, "a""b" gives a"b.
                        if (index + 1 < text.Length && text[index + 1] == close)
                        {
                            value.Append(close);
                            index += 2;
                            continue;
                        }
                        ++index;
                        isClosed = true;
                        break;
                    }
                    value.Append(text[index++]);
                }
                // Text that is never closed becomes an Error token up to the end of the text. It
                // still carries the value read so far, and is marked UnterminatedString or
                // UnterminatedName.
                tokens.Add(new()
                {
                    Kind = !isClosed ? TokenKind.Error : close == '"' ? TokenKind.String : TokenKind.Name,
                    Start = start,
                    Length = index - start,
                    Value = value.ToString(),
                    Error = isClosed ? null : close == '"' ? FormulaTextDiagnosticKind.UnterminatedString : FormulaTextDiagnosticKind.UnterminatedName
                });
            }
            else
            {
                ++index;
                // Every other character is a one-character token.
                var kind = character switch
                {
                    '#' => TokenKind.Hash,
                    '@' => TokenKind.At,
                    '(' => TokenKind.OpenParenthesis,
                    ')' => TokenKind.CloseParenthesis,
                    ',' => TokenKind.Comma,
                    '{' => TokenKind.OpenBrace,
                    '}' => TokenKind.CloseBrace,
                    '?' => TokenKind.Placeholder,
                    _ => TokenKind.Error
                };
                // Characters outside the list above become Error tokens with UnexpectedCharacter.
                tokens.Add(new() { Kind = kind, Start = start, Length = 1, Error = kind is TokenKind.Error ? FormulaTextDiagnosticKind.UnexpectedCharacter : null });
            }
        }
        return tokens;
    }

    /// <summary>
    /// Resolves names, numbers and words; what cannot be resolved is reported and yields null.
    /// </summary>
    Bound? Bind(Syntax syntax, List<FormulaTextDiagnostic> diagnostics)
    {
        // Report adds a diagnostic over the span and returns null, so callers can return its
        // result directly.
        Bound? Report(FormulaTextDiagnosticKind kind, int start, int end)
        {
            diagnostics.Add(new() { Kind = kind, Start = start, Length = end - start });
            return null;
        }
        // Leaf ties the node to the syntax being bound, which Diagnose later uses for positions.
        Bound Leaf(IFormulaNode node) => new BoundLeaf { Syntax = syntax, Node = node };
        switch (syntax)
        {
            case CallSyntax call:
                // All arguments are bound before the function name is checked, so argument
                // diagnostics are reported even when the function is unknown.
                var arguments = call.Arguments.Select(argument => Bind(argument, diagnostics)).ToList();
                if (!functionsByName.TryGetValue(call.Name.Value!, out var function))
                    return Report(FormulaTextDiagnosticKind.UnknownFunction, call.Name.Start, call.Name.End);
                // A failed argument has already reported itself, so the call only yields null.
                return arguments.Any(argument => argument is null) ? null : new BoundCall { Syntax = syntax, Function = function, Arguments = arguments! };
            case LiteralSyntax literal:
                return Leaf(literal.Node);
            // A number that reads as at least one numeric type keeps all its readings for Choose.
            case NumberSyntax number when number.Candidates.Count > 0:
                return new BoundNumber { Syntax = syntax, Candidates = number.Candidates };
            case NumberSyntax number:
                // A number token with no numeric reading is tried as a date, range or duration.
                // Failing that, InvalidLiteral covers the token.
                return ReadLiteral(number.Token.Value!) is { } value ? Leaf(value) : Report(FormulaTextDiagnosticKind.InvalidLiteral, syntax.Start, syntax.End);
            case QuoteSyntax quote:
                // A quote fails when its inner formula fails, and then adds no diagnostic of its
                // own.
                return Bind(quote.Inner, diagnostics) is { } inner ? new BoundQuote { Syntax = syntax, Inner = inner } : null;
            case WordSyntax { Word.Value: var word }:
                // Words are tried in this order: booleans, non-finite numbers, intrinsic values,
                // then scope-or-subject keywords. The first table that knows the word decides.
                if (booleanWords.TryGetValue(word!, out var boolean))
                    return Leaf(new FormulaBooleanNode(boolean));
                if (nonFiniteWords.TryGetValue(word!, out var real))
                    return Leaf(new FormulaDoubleNode(real));
                if (intrinsicValuesByName.TryGetValue(word!, out var intrinsicValue))
                    return Leaf(new FormulaIntrinsicValueNode(intrinsicValue));
                // A keyword gives two candidates, the scope at index 0 and the subject at index 1.
                // When both readings check equally well, Choose keeps the scope.
                if (scopeTypesByKeyword.TryGetValue(word!, out var scopeType) && subjectTypesByKeyword.TryGetValue(word!, out var subjectType))
                    return new BoundNumber { Syntax = syntax, Candidates = [new FormulaEntityScopeNode(new BuiltInEntityScope(scopeType)), new FormulaSubjectNode(new BuiltInTraitSubject(subjectType))] };
                return Report(FormulaTextDiagnosticKind.UnknownName, syntax.Start, syntax.End);
            case ReferenceSyntax reference:
                // References resolve through BindReference, with this method's Leaf and Report so
                // positions and diagnostics stay with this syntax.
                return BindReference(reference, Leaf, Report);
            default:
                // Every syntax record the parser makes is handled above.
                throw new ArgumentOutOfRangeException(nameof(syntax));
        }
    }

    /// <summary>
    /// Resolves a reference to one node. It reports through Bind's callbacks, so diagnostics go to
    /// Bind's list and leaves point at the reference's syntax.
    /// </summary>
    Bound? BindReference(ReferenceSyntax reference, Func<IFormulaNode, Bound> leaf, Func<FormulaTextDiagnosticKind, int, int, Bound?> report)
    {
        // A reference gives one id: a name that names none or several is reported.
        Guid? Find(Token name, BuiltInType? type, Guid? listTraitId = null)
        {
            // An id in quotes must parse as a Guid, otherwise InvalidLiteral covers it.
            if (name.Kind is TokenKind.String)
            {
                if (Guid.TryParse(name.Value, out var id))
                    return id;
                report(FormulaTextDiagnosticKind.InvalidLiteral, name.Start, name.End);
                return null;
            }
            // Looks the name up, ignoring case, among the names of the given type, or among one
            // list's values when a list trait is given.
            var ids = names.Find(type, name.Value!, listTraitId);
            if (ids.Count == 1)
                return ids[0];
            // No match gives UnknownName and more than one gives AmbiguousName, for example when
            // two traits are both named [Cost].
            report(ids.Count == 0 ? FormulaTextDiagnosticKind.UnknownName : FormulaTextDiagnosticKind.AmbiguousName, name.Start, name.End);
            return null;
        }
        if (reference.IsParameter)
        {
            // Parameter names are the names listed for no built-in type.
            if (Find(reference.Name, null) is not { } parameterId)
                return null;
            // The parameter must be in options.Parameters and have a parameter function for its
            // data type. Otherwise NoMatchingOverload covers the whole reference.
            if (!options.Parameters.TryGetValue(parameterId, out var dataType) || !FormulaPatternHole.ParameterFunctions.TryGetValue(dataType, out var function))
                return report(FormulaTextDiagnosticKind.NoMatchingOverload, reference.Start, reference.End);
            // Builds the call on a guid node with no built-in type, the same shape Format writes
            // back as @ and the bracketed name.
            return leaf(new FormulaFunctionCallNode(function, [new FormulaGuidNode(null, parameterId)]));
        }
        // Without a keyword, a quoted id becomes a guid node with no built-in type, and a
        // bracketed name becomes a trait. So both [Cost] and #[Cost] name a trait.
        if (reference.Keyword is not { Value: var keyword } keywordToken)
            return reference.Name.Kind is TokenKind.String
                ? Find(reference.Name, null) is { } id ? leaf(new FormulaGuidNode(null, id)) : null
                : Find(reference.Name, BuiltInType.Trait) is { } traitId ? leaf(new FormulaGuidNode(BuiltInType.Trait, traitId)) : null;
        // The list keyword with no list part takes the trait that follows as a trait entity scope.
        if (string.Equals(keyword, listScopeKeyword, StringComparison.OrdinalIgnoreCase) && reference.List is null)
            return Find(reference.Name, BuiltInType.Trait) is { } traitId ? leaf(new FormulaEntityScopeNode(new TraitEntityScope(traitId))) : null;
        // The list-subject keyword takes the trait that follows as a trait subject.
        if (string.Equals(keyword, listSubjectKeyword, StringComparison.OrdinalIgnoreCase))
            return Find(reference.Name, BuiltInType.Trait) is { } traitId ? leaf(new FormulaSubjectNode(new TraitTraitSubject(traitId))) : null;
        // Any other keyword must name an entity type, otherwise UnknownName covers the keyword.
        if (!entityTypesByKeyword.TryGetValue(keyword!, out var type))
            return report(FormulaTextDiagnosticKind.UnknownName, keywordToken.Start, keywordToken.End);
        // With a list part, the list is resolved as a trait first, and the name is then looked up
        // only among that list's values.
        if (reference.List is { } list)
            return Find(list, BuiltInType.Trait) is { } listTraitId && Find(reference.Name, type, listTraitId) is { } listValueId ? leaf(new FormulaGuidNode(type, listValueId)) : null;
        // A plain entity reference, given by name or by quoted id.
        return Find(reference.Name, type) is { } entityId ? leaf(new FormulaGuidNode(type, entityId)) : null;
    }

    /// <summary>
    /// Reads the bound tree every way its numbers and keywords can be read (one way each when there
    /// are too many), and picks the reading with the fewest faults, then the least cost, then the
    /// most preferred candidates.
    /// </summary>
    Option Choose(Bound bound)
    {
        // Gathers every ambiguous number or keyword in tree order. A pick's position in each
        // choice matches its position in this list.
        var ambiguous = new List<BoundNumber>();
        void Collect(Bound node)
        {
            if (node is BoundNumber number)
                ambiguous.Add(number);
            else if (node is BoundCall call)
                call.Arguments.ToList().ForEach(Collect);
            else if (node is BoundQuote quote)
                Collect(quote.Inner);
        }
        Collect(bound);
        // Multiplies the candidate counts, capping the product at one past the limit after each
        // step so it cannot overflow. For example, three numbers with three candidates each give
        // 27.
        var combinations = ambiguous.Aggregate(1L, (product, number) => Math.Min(product * number.Candidates.Count, exhaustiveCombinationLimit + 1L));
        // Within the limit, every combination of indices is built, with the last ambiguous node
        // varying fastest. Beyond it, only one choice is tried, which takes the first candidate of
        // each node.
        IEnumerable<ImmutableArray<int>> choices = combinations <= exhaustiveCombinationLimit
            ? ambiguous.Aggregate((IEnumerable<ImmutableArray<int>>)[[]], (partial, number) => partial.SelectMany(choice => Enumerable.Range(0, number.Candidates.Count).Select(choice.Add)))
            : [[.. ambiguous.Select(_ => 0)]];
        return choices.Select(choice =>
        {
            // Picks are keyed by object identity, so each BoundNumber gets its own pick whatever
            // record equality says.
            var picks = new Dictionary<BoundNumber, int>(ReferenceEqualityComparer.Instance);
            for (var position = 0; position < ambiguous.Count; ++position)
                picks[ambiguous[position]] = choice[position];
            IFormulaNode Build(Bound node) => node switch
            {
                BoundCall call => new FormulaFunctionCallNode(call.Function, [.. call.Arguments.Select(Build)]),
                BoundLeaf leaf => leaf.Node,
                BoundNumber number => number.Candidates[picks[number]],
                BoundQuote quote => new FormulaFormulaNode(Build(quote.Inner)),
                _ => throw new ArgumentOutOfRangeException(nameof(node))
            };
            // Faults count the failed check nodes, plus one when the root type does not fit. Cost
            // is the sum of the indices. For example, "1" gives a long, a double and a decimal,
            // and if all check cleanly the long wins with cost 0. On equal cost, the indices are
            // written as four digits, joined and compared ordinally, so (0,1) comes before (1,0)
            // and earlier nodes keep their preferred reading.
            var node = Build(bound);
            var check = formulaChecker.Check(node, options.Context);
            return new Option { Node = node, Check = check, Faults = CountFaults(check) + (FitsRoot(check) ? 0 : 1), Cost = choice.Sum(), Preferences = choice };
        })
        .OrderBy(option => option.Faults).ThenBy(option => option.Cost).ThenBy(option => string.Join(",", option.Preferences.Select(preference => preference.ToString("D4", CultureInfo.InvariantCulture))), StringComparer.Ordinal)
        .First();

        // Counts this node's fault and, recursively, the faults of every argument check.
        static int CountFaults(FormulaCheck check) =>
            (check.Fault is FormulaCheckFault.None ? 0 : 1) + check.Arguments.Sum(CountFaults);
    }

    /// <summary>
    /// Reports the faults of a check at the text they come from: an argument that fits no parameter
    /// of the only overload that takes that many arguments, or else the whole call.
    /// </summary>
    void Diagnose(Bound bound, FormulaCheck check, List<FormulaTextDiagnostic> diagnostics)
    {
        if (check.Fault is not FormulaCheckFault.None)
        {
            // For NoMatchingOverload on a call, the span narrows to the argument FindMismatch
            // names. Otherwise it covers the node's whole syntax.
            var at = bound is BoundCall call && check.Fault is FormulaCheckFault.NoMatchingOverload && formulaChecker.FindMismatch(check, options.Context) is { } position
                ? call.Arguments[position].Syntax
                : bound.Syntax;
            // Faults other than these two are reported as NoMatchingOverload.
            var kind = check.Fault switch
            {
                FormulaCheckFault.ArgumentCount => FormulaTextDiagnosticKind.ArgumentCount,
                FormulaCheckFault.UnknownParameter => FormulaTextDiagnosticKind.UnknownParameter,
                _ => FormulaTextDiagnosticKind.NoMatchingOverload
            };
            diagnostics.Add(new() { Kind = kind, Start = at.Start, Length = at.End - at.Start });
        }
        // Recurses over arguments paired by position, as long as both lists have an entry, so each
        // argument's faults are placed at its own text. A quote recurses only when its check has
        // exactly one argument.
        if (bound is BoundCall boundCall)
            for (var position = 0; position < boundCall.Arguments.Count && position < check.Arguments.Count; ++position)
                Diagnose(boundCall.Arguments[position], check.Arguments[position], diagnostics);
        else if (bound is BoundQuote quote && check.Arguments is [var inner])
            Diagnose(quote.Inner, inner, diagnostics);
    }

    /// <summary>
    /// Completes the name the caret is in: a parameter after @, an entity after its keyword and #, a
    /// list value after the list, or else a trait.
    /// </summary>
    IReadOnlyList<FormulaTextCompletion> CompleteName(IReadOnlyList<Token> tokens, int at, string prefix)
    {
        // Before(n) is the token n places before the touched one, or null past the start.
        Token? Before(int distance) => at - distance >= 0 ? tokens[at - distance] : null;
        // Without anything before it, a bracketed name completes as a trait.
        var (kind, type, listTraitId) = (FormulaBuilderChoiceKind.Trait, (BuiltInType?)BuiltInType.Trait, (Guid?)null);
        // After @, the choices are parameters, which are the names with no built-in type.
        if (Before(1) is { Kind: TokenKind.At })
            (kind, type) = (FormulaBuilderChoiceKind.Parameter, null);
        else if (Before(1) is { Kind: TokenKind.Hash } && Before(2) is { Kind: TokenKind.Identifier, Value: var keyword })
        {
            // After keyword#, the list keyword gives traits as entity scopes, and the list-subject
            // keyword gives traits as subjects. Any other entity keyword gives names of that type,
            // and an unknown keyword leaves traits.
            if (string.Equals(keyword, listScopeKeyword, StringComparison.OrdinalIgnoreCase))
                kind = FormulaBuilderChoiceKind.EntityScope;
            else if (string.Equals(keyword, listSubjectKeyword, StringComparison.OrdinalIgnoreCase))
                kind = FormulaBuilderChoiceKind.Subject;
            else if (entityTypesByKeyword.TryGetValue(keyword!, out var entityType))
                (kind, type) = (FormulaBuilderChoiceKind.Entity, entityType);
        }
        else if (Before(1) is { Kind: TokenKind.Hash } && Before(2) is { Kind: TokenKind.Name, Value: var list } && Before(3) is { Kind: TokenKind.Hash } && Before(4) is { Kind: TokenKind.Identifier, Value: var listKeyword }
            && string.Equals(listKeyword, listScopeKeyword, StringComparison.OrdinalIgnoreCase) && names.Find(BuiltInType.Trait, list!) is [var listId])
            (kind, type, listTraitId) = (FormulaBuilderChoiceKind.Entity, BuiltInType.ListValue, listId);
        // The list-value case above applies only when the bracketed list name names exactly one
        // trait. The whole name token is replaced, including its brackets.
        var token = tokens[at];
        // Matching on ListTraitId keeps list values out unless their list applies, and keeps names
        // outside lists out when it does.
        return [.. names.GetNames(type)
            .Where(name => name.ListTraitId == listTraitId && name.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            .Select(name => new FormulaTextCompletion { Kind = kind, Label = name.Name, InsertText = Bracket(name.Name), Start = token.Start, Length = token.Length, EntityType = type, ListTraitId = name.ListTraitId })
            .OrderBy(completion => completion.Label, StringComparer.OrdinalIgnoreCase)];
    }

    /// <summary>
    /// Tells what fits at the caret: what some parameter of the innermost call takes there (inside a
    /// quote, what the quoted formula must give), or what the formula's root must be.
    /// </summary>
    Func<FormulaBuilderChoiceKind, Type?, BuiltInType?, bool> GetFit(IReadOnlyList<Frame> frames)
    {
        // Inside a quote, only quoted parameters count, and outside one only unquoted parameters.
        var isQuoted = frames is [.., QuoteFrame];
        if (frames.OfType<CallFrame>().LastOrDefault() is not { } call)
            return (kind, type, _) => kind is not FormulaBuilderChoiceKind.Trait && (type is null || options.RootType is null || options.RootType.IsAssignableFrom(type));
        if (!functionsByName.TryGetValue(call.Name.Value!, out var function))
            return (_, _, _) => true;
        // Takes the parameter at the active index from every overload of the function. Overloads
        // without one are dropped by the OfType filter, and so are parameters whose quoting
        // differs.
        var parameters = runtimeFormulaFunctionCatalog!.FormulaFunctionOverloadsByFunction.GetValueOrDefault(function, [])
            .Select(overload => FormulaChecker.GetParameter(overload, call.Index)).OfType<IRuntimeFormulaFunctionOverloadParameter>()
            .Where(parameter => FormulaChecker.IsQuoted(parameter) == isQuoted).ToList();
        // A choice fits when any kept parameter takes it. Trait parameters take traits, parameter
        // slots take parameters, and the rest take non-trait choices whose type is unknown or
        // assignable. With no kept parameter, nothing fits.
        return (kind, type, entityType) => parameters.Any(parameter => parameter.FormulaFunctionOverloadParameterType switch
        {
            FormulaFunctionOverloadParameterType.Trait => kind is FormulaBuilderChoiceKind.Trait,
            FormulaFunctionOverloadParameterType.Parameter or FormulaFunctionOverloadParameterType.AnyParameter => kind is FormulaBuilderChoiceKind.Parameter,
            _ => kind is not FormulaBuilderChoiceKind.Trait && (type is null || parameter.Type.IsAssignableFrom(type))
        });
    }

    /// <summary>
    /// Bound nodes pair each piece of resolved meaning with the syntax it came from, so diagnostics
    /// can point back to positions in the text.
    /// </summary>
    abstract record Bound : IEquatable<Bound>
    {
        /// <summary>
        /// The span Diagnose reports when this node's check fails.
        /// </summary>
        public required Syntax Syntax { get; init; }
    }

    sealed record BoundCall : Bound, IEquatable<BoundCall>
    {
        public required FormulaFunction Function { get; init; }

        /// <summary>
        /// Kept in the same order as the check's argument list, which Diagnose relies on when
        /// pairing them.
        /// </summary>
        public required IReadOnlyList<Bound> Arguments { get; init; }
    }

    sealed record BoundLeaf : Bound, IEquatable<BoundLeaf>
    {
        /// <summary>
        /// A node fixed at bind time that has no alternative readings.
        /// </summary>
        public required IFormulaNode Node { get; init; }
    }

    /// <summary>
    /// A number is kept with every type it could be read as until the surrounding call picks one.
    /// </summary>
    sealed record BoundNumber : Bound, IEquatable<BoundNumber>
    {
        /// <summary>
        /// Numbers list their readings in numericTypes order (long, then double, then decimal), and
        /// keywords list scope then subject. An index here is also the cost of choosing it.
        /// </summary>
        public required IReadOnlyList<IFormulaNode> Candidates { get; init; }
    }

    sealed record BoundQuote : Bound, IEquatable<BoundQuote>
    {
        public required Bound Inner { get; init; }
    }

    /// <summary>
    /// An open call on the parser's frame stack.
    /// </summary>
    sealed record CallFrame : Frame, IEquatable<CallFrame>
    {
        public required Token Name { get; init; }

        /// <summary>
        /// The same list becomes the finished CallSyntax's arguments.
        /// </summary>
        public required List<Syntax> Arguments { get; init; }

        /// <summary>
        /// Set before each argument is parsed, so a cursor recorded inside the argument names its
        /// position.
        /// </summary>
        public int Index { get; set; }
    }

    sealed record CallSyntax : Syntax, IEquatable<CallSyntax>
    {
        public required Token Name { get; init; }

        public required IReadOnlyList<Syntax> Arguments { get; init; }
    }

    /// <summary>
    /// A snapshot of the frames open when the parser reached the caret.
    /// </summary>
    sealed record Cursor : IEquatable<Cursor>
    {
        public required IReadOnlyList<Frame> Frames { get; init; }

        /// <summary>
        /// True when recorded at the start of an expression or for empty input, and false when
        /// recorded by Fail.
        /// </summary>
        public required bool IsExpectingExpression { get; init; }
    }

    /// <summary>
    /// Either a CallFrame or a QuoteFrame.
    /// </summary>
    abstract record Frame : IEquatable<Frame>;

    /// <summary>
    /// A node fixed while parsing: a string literal or negative infinity.
    /// </summary>
    sealed record LiteralSyntax : Syntax, IEquatable<LiteralSyntax>
    {
        public required IFormulaNode Node { get; init; }
    }

    /// <summary>
    /// Candidates is empty when the token is no number, and Bind then tries it as a date, range or
    /// duration.
    /// </summary>
    sealed record NumberSyntax : Syntax, IEquatable<NumberSyntax>
    {
        public required Token Token { get; init; }

        public required IReadOnlyList<IFormulaNode> Candidates { get; init; }
    }

    /// <summary>
    /// One reading of the bound tree, with its check and its rank.
    /// </summary>
    sealed record Option : IEquatable<Option>
    {
        public required IFormulaNode Node { get; init; }

        public required FormulaCheck Check { get; init; }

        /// <summary>
        /// Options are ranked by Faults, then Cost, then Preferences.
        /// </summary>
        public required int Faults { get; init; }

        /// <summary>
        /// The sum of the chosen candidate indices.
        /// </summary>
        public required int Cost { get; init; }

        /// <summary>
        /// The chosen index of each ambiguous node, in tree order.
        /// </summary>
        public required ImmutableArray<int> Preferences { get; init; }
    }

    /// <summary>
    /// A single-pass parser. When includeDiagnostic is set, it records the first error. It also
    /// records the frame stack at the caret, which completion uses.
    /// </summary>
    sealed class Parser(IReadOnlyList<Token> tokens, int caret, bool includeDiagnostic, Func<string, IFormulaNode> decimalLiteral)
    {
        /// <summary>
        /// Every call opened, in opening order. Entries are never removed, unlike in frames.
        /// </summary>
        readonly List<CallFrame> calls = [];
        /// <summary>
        /// The stack of calls and quotes open at the current token.
        /// </summary>
        readonly List<Frame> frames = [];
        /// <summary>
        /// The position of the next token to read.
        /// </summary>
        int index;

        public IReadOnlyList<CallFrame> Calls => calls;

        public Cursor? Cursor { get; private set; }

        public FormulaTextDiagnostic? Diagnostic { get; private set; }

        /// <summary>
        /// Once set, Parse returns null and later failures record nothing more.
        /// </summary>
        bool isFailed;

        /// <summary>
        /// Parses the tokens as one formula; null when there are none or they are malformed.
        /// </summary>
        public Syntax? Parse()
        {
            // No tokens give no syntax and no diagnostic. Parse then reports UnexpectedEnd only if
            // a formula is required.
            var syntax = tokens.Count > 0 ? ParseExpression() : null;
            // Tokens left over after a complete expression fail at the first one, as in "1 2".
            if (syntax is not null && index < tokens.Count)
                Fail(FormulaTextDiagnosticKind.UnexpectedToken, tokens[index]);
            // If the caret was never reached, the cursor takes the frames still open, and expects
            // an expression only for empty input.
            Cursor ??= new() { Frames = [.. frames], IsExpectingExpression = tokens.Count == 0 };
            return isFailed ? null : syntax;
        }

        /// <summary>
        /// Checks the next token's kind without consuming it.
        /// </summary>
        bool Peek(TokenKind kind) => index < tokens.Count && tokens[index].Kind == kind;

        Syntax? ParseExpression()
        {
            // The cursor is taken when an expression starts at a token that reaches the caret, or
            // at the end of the tokens. For example, in "Max(1, " with the caret at the end, it
            // records the Max call with Index 1.
            if (Cursor is null && (index >= tokens.Count || tokens[index].End >= caret))
                Cursor = new() { Frames = [.. frames], IsExpectingExpression = true };
            // Running out of tokens where an expression is needed fails with no token, so Fail
            // places it at the end of the last token.
            if (index >= tokens.Count)
                return Fail(FormulaTextDiagnosticKind.UnexpectedEnd, null);
            var token = tokens[index++];
            switch (token.Kind)
            {
                // An identifier followed by ( starts a call, one followed by # starts a keyword
                // reference, and any other identifier is a bare word.
                case TokenKind.Identifier when Peek(TokenKind.OpenParenthesis):
                    return ParseCall(token);
                case TokenKind.Identifier when Peek(TokenKind.Hash):
                    ++index;
                    return ParseReference(token, token);
                case TokenKind.Identifier:
                    return new WordSyntax { Start = token.Start, End = token.End, Word = token };
                case TokenKind.Number:
                    // Decimal readings are rebuilt through the decimalLiteral passed in. A token
                    // with no numeric reading gets an empty list.
                    return new NumberSyntax { Start = token.Start, End = token.End, Token = token, Candidates = ReadNumber(token.Value!) is { Count: > 0 } candidates ? [.. candidates.Select(candidate => candidate is FormulaFunctionCallNode ? decimalLiteral(token.Value!) : candidate)] : [] };
                case TokenKind.NegativeInfinity:
                    // "-Infinity" is a fixed double literal.
                    return new LiteralSyntax { Start = token.Start, End = token.End, Node = new FormulaDoubleNode(double.NegativeInfinity) };
                case TokenKind.String:
                    // The token's value has already had its doubled quotes unescaped.
                    return new LiteralSyntax { Start = token.Start, End = token.End, Node = new FormulaStringNode(token.Value!) };
                case TokenKind.Name:
                    // A bracketed name on its own is a reference with no keyword.
                    return new ReferenceSyntax { Start = token.Start, End = token.End, Name = token };
                // @ followed by an identifier or a bracketed name is a parameter reference that
                // spans both.
                case TokenKind.At when index < tokens.Count && tokens[index].Kind is TokenKind.Identifier or TokenKind.Name:
                    var name = tokens[index++];
                    return new ReferenceSyntax { Start = token.Start, End = name.End, IsParameter = true, Name = name };
                // @ followed by an error token, such as an unclosed name, reports that token's own
                // error.
                case TokenKind.At when index < tokens.Count && tokens[index].Kind is TokenKind.Error:
                    return Fail(tokens[index].Error!.Value, tokens[index++]);
                // A bare # must be followed by a quoted id or a bracketed name.
                case TokenKind.Hash:
                    return ParseReference(token, null);
                case TokenKind.OpenBrace:
                    // The quote frame lets a cursor inside it see that it is quoted. The finally
                    // block removes it on every path.
                    frames.Add(new QuoteFrame());
                    try
                    {
                        if (ParseExpression() is not { } inner)
                            return null;
                        // A quote must end with }. Otherwise the next token, or the end of the
                        // text, is reported.
                        if (!Peek(TokenKind.CloseBrace))
                            return Fail(index < tokens.Count ? FormulaTextDiagnosticKind.UnexpectedToken : FormulaTextDiagnosticKind.UnexpectedEnd, index < tokens.Count ? tokens[index] : null);
                        return new QuoteSyntax { Start = token.Start, End = tokens[index++].End, Inner = inner };
                    }
                    finally
                    {
                        frames.RemoveAt(frames.Count - 1);
                    }
                case TokenKind.Error:
                    // An error token reports the kind the tokenizer gave it.
                    return Fail(token.Error!.Value, token);
                default:
                    // Anything else here, such as ), a comma or ?, is unexpected.
                    return Fail(FormulaTextDiagnosticKind.UnexpectedToken, token);
            }
        }

        Syntax? ParseCall(Token name)
        {
            // Steps over the opening parenthesis that ParseExpression only peeked at.
            ++index;
            var frame = new CallFrame { Name = name, Arguments = [] };
            frames.Add(frame);
            // The frame goes on both the open stack and the list of all calls.
            calls.Add(frame);
            try
            {
                // An empty call such as "Now()" closes at once with no arguments.
                if (Peek(TokenKind.CloseParenthesis))
                    return new CallSyntax { Start = name.Start, End = tokens[index++].End, Name = name, Arguments = frame.Arguments };
                while (true)
                {
                    // The active index is the count of arguments read so far.
                    frame.Index = frame.Arguments.Count;
                    if (ParseExpression() is not { } argument)
                        return null;
                    frame.Arguments.Add(argument);
                    // Text that ends after an argument leaves the call unclosed.
                    if (index >= tokens.Count)
                        return Fail(FormulaTextDiagnosticKind.UnexpectedEnd, null);
                    var next = tokens[index++];
                    if (next.Kind is TokenKind.CloseParenthesis)
                        return new CallSyntax { Start = name.Start, End = next.End, Name = name, Arguments = frame.Arguments };
                    // Anything but a comma or ) here fails, using the token's own error when it is
                    // an Error token.
                    if (next.Kind is not TokenKind.Comma)
                        return Fail(next.Error ?? FormulaTextDiagnosticKind.UnexpectedToken, next);
                }
            }
            finally
            {
                // The finally block pops the call frame on every path, so the stack stays
                // balanced.
                frames.RemoveAt(frames.Count - 1);
            }
        }

        /// <summary>
        /// Reads the name (or quoted id) after a # and, for a list value, the list before it.
        /// </summary>
        Syntax? ParseReference(Token first, Token? keyword)
        {
            // Next takes a bracketed name or a quoted id. Otherwise it fails and hands the failure
            // back through the out parameter.
            Token? Next(out Syntax? failure)
            {
                failure = null;
                if (index >= tokens.Count)
                    failure = Fail(FormulaTextDiagnosticKind.UnexpectedEnd, null);
                else if (tokens[index].Kind is TokenKind.Name or TokenKind.String)
                    return tokens[index++];
                else
                    failure = Fail(tokens[index].Error ?? FormulaTextDiagnosticKind.UnexpectedToken, tokens[index]);
                return null;
            }
            if (Next(out var failure) is not { } name)
                return failure;
            Token? list = null;
            // Only a keyword reference can have a list part. After keyword#first, another # makes
            // the first token the list and the next one the value name.
            if (keyword is not null && Peek(TokenKind.Hash))
            {
                ++index;
                list = name;
                if (Next(out failure) is not { } listed)
                    return failure;
                name = listed;
            }
            // The span runs from the keyword or # to the final name.
            return new ReferenceSyntax { Start = first.Start, End = name.End, Keyword = keyword, Name = name, List = list };
        }

        /// <summary>
        /// Only the first failure is kept. The parse still unwinds through every caller, each
        /// returning null.
        /// </summary>
        Syntax? Fail(FormulaTextDiagnosticKind kind, Token? token)
        {
            if (!isFailed)
            {
                isFailed = true;
                if (includeDiagnostic)
                    Diagnostic = new() { Kind = kind, Start = token?.Start ?? (tokens.Count > 0 ? tokens[^1].End : 0), Length = token?.Length ?? 0 };
                // A failure at or past the caret records the cursor here, with
                // IsExpectingExpression false.
                if (Cursor is null && (token is null || token.Value.End >= caret))
                    Cursor = new() { Frames = [.. frames], IsExpectingExpression = false };
            }
            return null;
        }
    }

    sealed record QuoteFrame : Frame, IEquatable<QuoteFrame>;

    sealed record QuoteSyntax : Syntax, IEquatable<QuoteSyntax>
    {
        public required Syntax Inner { get; init; }
    }

    /// <summary>
    /// Keyword is null for bare bracketed names and for references that start with #.
    /// </summary>
    sealed record ReferenceSyntax : Syntax, IEquatable<ReferenceSyntax>
    {
        public Token? Keyword { get; init; }

        public bool IsParameter { get; init; }

        public required Token Name { get; init; }

        /// <summary>
        /// The list trait's token, present only for list-value references.
        /// </summary>
        public Token? List { get; init; }
    }

    /// <summary>
    /// Start and End are character offsets into the text, with End exclusive.
    /// </summary>
    abstract record Syntax : IEquatable<Syntax>
    {
        public required int Start { get; init; }

        public required int End { get; init; }
    }

    /// <summary>
    /// Start and Length count characters, so End is exclusive. For example, Start 3 and Length 4
    /// give End 7.
    /// </summary>
    readonly record struct Token : IEquatable<Token>
    {
        public required TokenKind Kind { get; init; }

        public required int Start { get; init; }

        public required int Length { get; init; }

        /// <summary>
        /// The text of identifiers and numbers, or the unescaped content of strings and names. It
        /// is null for punctuation.
        /// </summary>
        public string? Value { get; init; }

        /// <summary>
        /// Set only on Error tokens.
        /// </summary>
        public FormulaTextDiagnosticKind? Error { get; init; }

        public int End => Start + Length;
    }

    /// <summary>
    /// A bare identifier that Bind looks up in its word tables.
    /// </summary>
    sealed record WordSyntax : Syntax, IEquatable<WordSyntax>
    {
        public required Token Word { get; init; }
    }

    /// <summary>
    /// Name tables are cached under an int key. Each table maps a name to every matching id,
    /// because names can be shared by several ids.
    /// </summary>
    sealed class NameTable(IFormulaTextNames? entities)
    {
        /// <summary>
        /// Keyed by the built-in type's enum value, with -1 for the parameters' names.
        /// </summary>
        readonly Dictionary<int, Table> tables = [];

        sealed record Table : IEquatable<Table>
        {
            public required IReadOnlyList<FormulaTextName> Names { get; init; }

            public required Dictionary<string, List<Guid>> IdsByName { get; init; }

            /// <summary>
            /// Maps each list trait to its values' names, and each name to its ids.
            /// </summary>
            public required Dictionary<Guid, Dictionary<string, List<Guid>>> IdsByListAndName { get; init; }
        }

        /// <summary>
        /// Gets the names of the built-in type (the parameters' names for null).
        /// </summary>
        public IReadOnlyList<FormulaTextName> GetNames(BuiltInType? builtInType) => Get(builtInType).Names;

        /// <summary>
        /// Finds the ids a name names, within a list for list values.
        /// </summary>
        public IReadOnlyList<Guid> Find(BuiltInType? builtInType, string name, Guid? listTraitId = null)
        {
            var table = Get(builtInType);
            // Names outside lists are searched unless a list trait is given, in which case only
            // that list's values are.
            var byName = listTraitId is { } listId ? table.IdsByListAndName.GetValueOrDefault(listId) : table.IdsByName;
            // An unknown list or name gives an empty list rather than null.
            return byName?.GetValueOrDefault(name) is { } ids ? ids : [];
        }

        /// <summary>
        /// Gets the name of an id, when that name names it alone.
        /// </summary>
        public string? GetName(BuiltInType? builtInType, Guid id) =>
            Get(builtInType).Names.FirstOrDefault(name => name.Id == id) is { } found && Find(builtInType, found.Name, found.ListTraitId) is [_] ? found.Name : null;

        /// <summary>
        /// Gets the list trait of a list value.
        /// </summary>
        public Guid? GetListTraitId(Guid listValueId) =>
            Get(BuiltInType.ListValue).Names.FirstOrDefault(name => name.Id == listValueId)?.ListTraitId;

        Table Get(BuiltInType? builtInType)
        {
            // Null stands for the parameters' names and gets -1, so it cannot clash with a type's
            // key.
            var key = builtInType is { } type ? (int)type : -1;
            // Each table is built once, on first use, and then reused.
            if (!tables.TryGetValue(key, out var table))
            {
                // Without a name source, every type has an empty table.
                var names = entities?.GetNames(builtInType) ?? [];
                var idsByName = new Dictionary<string, List<Guid>>(StringComparer.OrdinalIgnoreCase);
                var idsByListAndName = new Dictionary<Guid, Dictionary<string, List<Guid>>>();
                foreach (var name in names)
                {
                    // Names with a list trait go into that list's dictionary, which is created on
                    // first use, and all others go into idsByName. Both dictionaries ignore case,
                    // so [Cost] and [cost] collect under one key.
                    var byName = name.ListTraitId is not { } listTraitId ? idsByName
                        : idsByListAndName.TryGetValue(listTraitId, out var inList) ? inList
                        : idsByListAndName[listTraitId] = new(StringComparer.OrdinalIgnoreCase);
                    (byName.TryGetValue(name.Name, out var ids) ? ids : byName[name.Name] = []).Add(name.Id);
                }
                tables.Add(key, table = new() { Names = names, IdsByName = idsByName, IdsByListAndName = idsByListAndName });
            }
            return table;
        }
    }

    enum TokenKind
    {
        Identifier,
        Number,
        /// <summary>
        /// A separate token kind for negative infinity, because the nonFiniteWords table maps
        /// Infinity only to the positive value.
        /// </summary>
        NegativeInfinity,
        String,
        /// <summary>
        /// A bracketed name, with doubled ]] already read as one ].
        /// </summary>
        Name,
        Hash,
        At,
        OpenParenthesis,
        CloseParenthesis,
        Comma,
        OpenBrace,
        CloseBrace,
        /// <summary>
        /// The tokenizer makes this for ?, and ParseExpression reports it as an unexpected token.
        /// </summary>
        Placeholder,
        /// <summary>
        /// Carries the diagnostic kind in the token's Error.
        /// </summary>
        Error
    }
}
