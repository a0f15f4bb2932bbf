using System.Collections.Immutable;
using Tachyon.Data;

namespace Tachyon.Services.Actions;

static class FactoryActionPatterns
{
    /// <summary>
    /// Factory patterns apply to every type that has a target predicate.
    /// </summary>
    private static readonly IReadOnlyList<BuiltInType> everySubject = [.. ActionRules.TargetPredicates.Keys];
}
