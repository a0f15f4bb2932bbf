namespace Tachyon.Services;

/// <summary>
/// ListEnumNames keeps Enum.GetNames order, which sorts by underlying value; an enum with members A
/// and B gives `A`, `B`, and one with no members gives an empty string.
/// </summary>
internal static class AgentSetupHandoff
{
    private static readonly Guid categoryId;
    private static readonly Guid categoryNameId;
    private static readonly Guid clientWorkId;
    private static readonly Guid adminId;
    private static readonly Guid learningId;
    private static readonly Guid categorySelectionId;
    private static readonly Guid categorySelectionLabelId;
    private static readonly Guid categoryTraitsId;
    private static readonly Guid selectionNameId;
    private static readonly Guid fieldNameId;
    private static readonly Guid displayOrderId;

    private static readonly System.Text.Json.JsonSerializerOptions faultsOptions;
    private static readonly System.Text.Json.JsonSerializerOptions snippetOptions;

    /// <summary>
    /// The names of <typeparamref name="TEnum"/>, each in backticks, separated by commas.
    /// </summary>
    internal static string ListEnumNames<TEnum>() where TEnum : struct, Enum =>
        string.Join(", ", Enum.GetNames<TEnum>().Select(name => "`" + name + "`"));
}
