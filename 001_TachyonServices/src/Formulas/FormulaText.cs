using System.Buffers;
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
    const string listScopeKeyword = "ListValues";
    const string listSubjectKeyword = "ListValueTraits";
    /// <summary>
    /// Boolean words match without regard to case, so "yes" and "TRUE" are both accepted.
    /// </summary>
    static readonly IReadOnlyDictionary<string, bool> booleanWords = new Dictionary<string, bool>(OrdinalCaseInsensitive.Comparer)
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
        BuiltInType.ActionScope,
        BuiltInType.ActorScope,
        BuiltInType.CurrentPointScope,
        BuiltInType.ItemScope,
        BuiltInType.SequenceScope,
        BuiltInType.TagScope
    ];
    /// <summary>
    /// Accepts only a four-digit year with two-digit month and day, such as 2024-03-05. Calendar
    /// validity is checked elsewhere.
    /// </summary>
    static readonly Regex dateRegex = new(@"^(?<year>\d{4})-(?<month>\d{2})-(?<day>\d{2})$", RegexOptions.CultureInvariant);
    static readonly IReadOnlyDictionary<BuiltInType, string> entityKeywords = new Dictionary<BuiltInType, string>
    {
        [BuiltInType.ActionScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActionScope),
        [BuiltInType.ActionSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActionSubject),
        [BuiltInType.ActorScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActorScope),
        [BuiltInType.ActorSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActorSubject),
        [BuiltInType.CurrentPointScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.CurrentPointScope),
        [BuiltInType.CurrentPointSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.CurrentPointSubject),
        [BuiltInType.ItemScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ItemScope),
        [BuiltInType.ItemSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ItemSubject),
        [BuiltInType.SequenceScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.SequenceScope),
        [BuiltInType.SequenceSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.SequenceSubject),
        [BuiltInType.TagScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.TagScope),
        [BuiltInType.TagSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.TagSubject)
    };
    /// <summary>
    /// Built by inverting entityKeywords. ToDictionary throws if two types share a keyword under
    /// the case-insensitive comparer, so keywords must be unique regardless of case.
    /// </summary>
    static readonly IReadOnlyDictionary<string, BuiltInType> entityTypesByKeyword =
        entityKeywords.ToDictionary(keyword => keyword.Value, keyword => keyword.Key, OrdinalCaseInsensitive.Comparer);
    static readonly IReadOnlyDictionary<string, FormulaFunction> functionsByName =
        FormulaFunction.All.ToDictionary(FormulaBuilder.GetIdentifier, OrdinalCaseInsensitive.Comparer);
    /// <summary>
    /// Names come from the enum member names, so renaming a member changes the text users must
    /// type.
    /// </summary>
    static readonly IReadOnlyDictionary<string, IntrinsicValue> intrinsicValuesByName =
        Enum.GetValues<IntrinsicValue>().ToDictionary(value => value.ToString(), OrdinalCaseInsensitive.Comparer);
    /// <summary>
    /// Lets the words Infinity and NaN stand in for the matching double values. Negative infinity
    /// has its own token kind.
    /// </summary>
    static readonly IReadOnlyDictionary<string, double> nonFiniteWords = new Dictionary<string, double>(OrdinalCaseInsensitive.Comparer)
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
    static readonly IReadOnlyDictionary<BuiltInType, string> scopeKeywords = new Dictionary<BuiltInType, string>
    {
        [BuiltInType.ActionScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActionScope),
        [BuiltInType.ActorScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActorScope),
        [BuiltInType.CurrentPointScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.CurrentPointScope),
        [BuiltInType.ItemScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ItemScope),
        [BuiltInType.SequenceScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.SequenceScope),
        [BuiltInType.TagScope] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.TagScope)
    };
    static readonly IReadOnlyDictionary<string, BuiltInType> scopeTypesByKeyword =
        scopeKeywords.ToDictionary(keyword => keyword.Value, keyword => keyword.Key, OrdinalCaseInsensitive.Comparer);
    static readonly IReadOnlyDictionary<BuiltInType, string> subjectKeywords = new Dictionary<BuiltInType, string>
    {
        [BuiltInType.ActionSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActionSubject),
        [BuiltInType.ActorSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ActorSubject),
        [BuiltInType.CurrentPointSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.CurrentPointSubject),
        [BuiltInType.ItemSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.ItemSubject),
        [BuiltInType.SequenceSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.SequenceSubject),
        [BuiltInType.TagSubject] = FormulaBuilder.GetEntityScopeKeyword(BuiltInType.TagSubject)
    };
    static readonly IReadOnlyDictionary<string, BuiltInType> subjectTypesByKeyword =
        subjectKeywords.ToDictionary(keyword => keyword.Value, keyword => keyword.Key, OrdinalCaseInsensitive.Comparer);
    /// <summary>
    /// Accepts [d.]h:mm:ss[.f]. For example, 1.02:03:04.5 means one day, 2 hours, 3 minutes and 4.5
    /// seconds. Days take up to 7 digits, and the fraction up to 7 digits, which is 100 ns ticks.
    /// </summary>
    static readonly Regex timeSpanRegex = new(@"^(?:(?<days>\d{1,7})\.)?(?<hours>\d{1,2}):(?<minutes>\d{2}):(?<seconds>\d{2})(?:\.(?<fraction>\d{1,7}))?$", RegexOptions.CultureInvariant);
    readonly IClock clock;
    readonly FormulaChecker formulaChecker;
    readonly FormulaTextOptions options;
    readonly IRuntimeFormulaFunctionCatalog? runtimeFormulaFunctionCatalog;

    /// <summary>
    /// Bound nodes pair each piece of resolved meaning with the syntax it came from, so diagnostics
    /// can point back to positions in the text.
    /// </summary>
    abstract record Bound : IEquatable<Bound>
    {
        public required Syntax Syntax { get; init; }
    }

    sealed record BoundCall : Bound, IEquatable<BoundCall>
    {
        public required FormulaFunction Function { get; init; }

        public required IReadOnlyList<Bound> Arguments { get; init; }
    }

    sealed record BoundLeaf : Bound, IEquatable<BoundLeaf>
    {
        public required IFormulaNode Node { get; init; }
    }

    /// <summary>
    /// A number is kept with every type it could be read as until the surrounding call picks one.
    /// </summary>
    sealed record BoundNumber : Bound, IEquatable<BoundNumber>
    {
        public required IReadOnlyList<IFormulaNode> Candidates { get; init; }
    }

    sealed record BoundQuote : Bound, IEquatable<BoundQuote>
    {
        public required Bound Inner { get; init; }
    }

    sealed record CallFrame : Frame, IEquatable<CallFrame>
    {
        public required Token Name { get; init; }

        public required List<Syntax> Arguments { get; init; }

        public int Index { get; set; }
    }

    sealed record CallSyntax : Syntax, IEquatable<CallSyntax>
    {
        public required Token Name { get; init; }

        public required IReadOnlyList<Syntax> Arguments { get; init; }
    }

    sealed record Cursor : IEquatable<Cursor>
    {
        public required IReadOnlyList<Frame> Frames { get; init; }

        public required bool IsExpectingExpression { get; init; }
    }

    abstract record Frame : IEquatable<Frame>;

    sealed record LiteralSyntax : Syntax, IEquatable<LiteralSyntax>
    {
        public required IFormulaNode Node { get; init; }
    }

    sealed record NumberSyntax : Syntax, IEquatable<NumberSyntax>
    {
        public required Token Token { get; init; }

        public required IReadOnlyList<IFormulaNode> Candidates { get; init; }
    }

    sealed record Option : IEquatable<Option>
    {
        public required IFormulaNode Node { get; init; }

        public required FormulaCheck Check { get; init; }

        /// <summary>
        /// Options are ranked by Faults, then Cost, then Preferences.
        /// </summary>
        public required int Faults { get; init; }

        public required int Cost { get; init; }

        public required ImmutableArray<int> Preferences { get; init; }
    }

    /// <summary>
    /// A single-pass parser. When includeDiagnostic is set, it records the first error. It also
    /// records the frame stack at the caret, which completion uses.
    /// </summary>
    sealed class Parser(IReadOnlyList<Token> tokens, int caret, bool includeDiagnostic, Func<string, IFormulaNode> runtimeFunctionCall)
    {
        readonly List<CallFrame> calls = [];
        readonly List<Frame> frames = [];
        int index;

        public IReadOnlyList<CallFrame> Calls => calls;

        public Cursor? Cursor { get; private set; }

        public FormulaTextDiagnostic? Diagnostic { get; private set; }
    }

    sealed record QuoteFrame : Frame, IEquatable<QuoteFrame>;

    sealed record QuoteSyntax : Syntax, IEquatable<QuoteSyntax>
    {
        public required Syntax Inner { get; init; }
    }

    sealed record ReferenceSyntax : Syntax, IEquatable<ReferenceSyntax>
    {
        public Token? Keyword { get; init; }

        public bool IsParameter { get; init; }

        public required Token Name { get; init; }

        public Token? List { get; init; }
    }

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

        public string? Value { get; init; }

        public FormulaTextDiagnosticKind? Error { get; init; }

        public int End => Start + Length;
    }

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
        readonly Dictionary<int, Table> tables = [];

        sealed record Table : IEquatable<Table>
        {
            public required IReadOnlyList<FormulaTextName> Names { get; init; }

            public required Dictionary<string, List<Guid>> IdsByName { get; init; }

            public required Dictionary<Guid, Dictionary<string, List<Guid>>> IdsByListAndName { get; init; }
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
        Name,
        Hash,
        At,
        OpenParenthesis,
        CloseParenthesis,
        Comma,
        OpenBrace,
        CloseBrace,
        Placeholder,
        Error
    }
}
