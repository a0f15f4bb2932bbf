/*
 * Builds the Markdown text handed to an agent that is to write a preset, in a fixed order: a
 * heading, a line chosen by where the preset came from, a summary of the format with enum names
 * filled in by ListEnumNames, an example preset, the starting preset, and its faults. The example
 * and the starting preset both go through WriteAsync, so they share one serializer and one JSON
 * format. The faults are serialized with System.Text.Json instead. The static constructor sets the
 * fixed ids that Example reads, and the runtime runs it before any static member is used.
 */
using System.Text;
using Tachyon.Data;

namespace Tachyon.Services;

/// <summary>
/// ListEnumNames keeps Enum.GetNames order, which sorts by underlying value; an enum with members A
/// and B gives `A`, `B`, and one with no members gives an empty string.
/// </summary>
internal static class AgentSetupHandoff
{
    /// <summary>
    /// The ids of the example's traits, list values, views and column are set once in the static
    /// constructor and used only by Example.
    /// </summary>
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
    /// The example's ids are fixed, so the same hand-off reads the same each time.
    /// </summary>
    static AgentSetupHandoff()
    {
        categoryId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a01");
        categoryNameId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a02");
        clientWorkId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a03");
        adminId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a04");
        learningId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a05");
        categorySelectionId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a06");
        categorySelectionLabelId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a07");
        categoryTraitsId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a08");
        selectionNameId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a09");
        fieldNameId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a0a");
        displayOrderId = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a0b");
        // Both option sets indent their output, so each JSON block in the text spans several
        // readable lines.
        faultsOptions = new() { WriteIndented = true };
        snippetOptions = new() { WriteIndented = true };
    }

    /// <summary>
    /// The text handed to an agent that is to write a preset: what the format is, an example of a
    /// list trait with its values and views, the starting preset, and the faults it has.
    /// </summary>
    internal static async Task<string> BuildAsync(PresetDocument startingPreset, IReadOnlyList<PresetFault> faults, PresetSource source)
    {
        var text = new StringBuilder();
        text.AppendLine("# Setting up a Tachyon workspace from a preset");
        text.AppendLine();
        // Any source other than GeneralTimeTracking or BuiltIn falls to the last arm, including a
        // value outside the enum, and is treated as the person's own preset.
        text.AppendLine(source switch
        {
            PresetSource.GeneralTimeTracking => "Start from the general time tracking preset below and change it to fit the person's work.",
            PresetSource.BuiltIn => "Start from the built-in preset below and change it to fit the person's work.",
            _ => "Start from the person's own preset below and change it as they ask."
        });
        text.AppendLine();
        text.AppendLine("A preset is one JSON file. Traits, list values, work items, views, statuses, timing formulas, actions and patterns are named by ids (GUIDs); keep the ids of what you keep and make new ones for what you add.");
        // The enum names are read at run time, so a new member of one of these enums shows up in
        // the text without editing this line.
        text.AppendLine($"- Data types: {ListEnumNames<DataType>()}");
        text.AppendLine($"- Entity types: {ListEnumNames<BuiltInType>()}");
        text.AppendLine($"- Timing formula kinds: {ListEnumNames<TimingFormulaKind>()}");
        text.AppendLine($"- Formula functions: {ListEnumNames<FormulaFunction>()}");
        text.AppendLine($"- Intrinsic values: {ListEnumNames<IntrinsicValue>()}");
        text.AppendLine();
        text.AppendLine("## Example: a list trait of work items, its values, and a view of them");
        text.AppendLine();
        text.AppendLine("```json");
        // The example is built anew on each call and written with the same serializer as the
        // starting preset below.
        text.AppendLine(await WriteAsync(Example()));
        text.AppendLine("```");
        text.AppendLine();
        text.AppendLine("## The starting preset");
        text.AppendLine();
        text.AppendLine("```json");
        text.AppendLine(await WriteAsync(startingPreset));
        text.AppendLine("```");
        text.AppendLine();
        text.AppendLine("## Its faults");
        text.AppendLine();
        // An empty fault list prints "None." in place of an empty JSON array.
        if (faults.Count is 0)
            text.AppendLine("None.");
        else
        {
            text.AppendLine("Mend each of these before handing the preset back:");
            text.AppendLine();
            text.AppendLine("```json");
            // The faults go through System.Text.Json with faultsOptions rather than
            // PresetSerializer, so they keep that library's default property names.
            text.AppendLine(System.Text.Json.JsonSerializer.Serialize(faults, faultsOptions));
            text.AppendLine("```");
        }
        return text.ToString();
    }

    /// <summary>
    /// Builds a small preset named "Categories". Three traits on the Trait type, for field name,
    /// display order and selection name, are named as the conventions. The category trait is a list
    /// on work items, and it carries values for those three traits: "Category", order 1 and
    /// "Categories". A Name trait sits on the category trait, and each of the three list values
    /// sets it. One view lists the category's values by Name, and another lists traits by field
    /// name.
    /// </summary>
    static PresetDocument Example()
    {
        // The three convention traits share this one empty dictionary, so none of them carries
        // trait values of its own.
        var none = new Dictionary<Guid, ITraitValue>();
        // Wraps a string as single-line text, matching the data type of every trait it fills here.
        ITraitValue Text(string value) => new StringTraitValue(DataType.SingleLineText, value);
        // A column display formula that calls TraitValue on one trait id, so the column shows that
        // trait's value for each row.
        static IFormulaNode TraitValue(Guid traitId) => new FormulaFunctionCallNode(FormulaFunction.TraitValue, [new FormulaGuidNode(BuiltInType.Trait, traitId)]);
        return new PresetDocument
        {
            FormatVersion = PresetDocument.CurrentFormatVersion,
            Name = "Categories",
            Traits =
            [
                new Trait(fieldNameId, new BuiltInTraitSubject(BuiltInType.Trait), DataType.SingleLineText, none),
                new Trait(displayOrderId, new BuiltInTraitSubject(BuiltInType.Trait), DataType.Integer, none),
                new Trait(selectionNameId, new BuiltInTraitSubject(BuiltInType.Trait), DataType.SingleLineText, none),
                new Trait(categoryId, new BuiltInTraitSubject(BuiltInType.WorkItem), DataType.ListValue, new Dictionary<Guid, ITraitValue> { [fieldNameId] = Text("Category"), [displayOrderId] = new LongTraitValue(1), [selectionNameId] = Text("Categories") }),
                new Trait(categoryNameId, new TraitTraitSubject(categoryId), DataType.SingleLineText, new Dictionary<Guid, ITraitValue> { [fieldNameId] = Text("Name") }),
            ],
            ListValues = [.. new[] { (clientWorkId, "Client work"), (adminId, "Admin"), (learningId, "Learning") }.Select(value => new ListValue(value.Item1, categoryId, new Dictionary<Guid, ITraitValue> { [categoryNameId] = Text(value.Item2) }))],
            Conventions = new PresetConventions { TraitFieldNameTraitId = fieldNameId, TraitFieldDisplayOrderTraitId = displayOrderId, TraitSelectionNameTraitId = selectionNameId },
            UserViews =
            [
                new PresetUserView { Id = categorySelectionId, Name = "Categories", EntityScope = new TraitEntityScope(categoryId), Columns = [new PresetViewColumn { Id = categorySelectionLabelId, Name = "Name", Display = TraitValue(categoryNameId) }] },
                new PresetUserView { Id = categoryTraitsId, Name = "Fields", EntityScope = new BuiltInEntityScope(BuiltInType.Trait), Columns = [new PresetViewColumn { Id = new("6f1c2a40-0b7e-4c55-9a51-3d2f6b9e1a0c"), Name = "Name", Display = TraitValue(fieldNameId) }] },
            ]
        };
    }

    static async Task<string> WriteAsync(PresetDocument document)
    {
        // The bytes are gathered in memory, and the stream is disposed when the method returns.
        using var stream = new MemoryStream();
        await PresetSerializer.WriteAsync(stream, document);
        // ToArray copies all written bytes whatever the stream's position, so no rewind is needed
        // before decoding them as UTF-8.
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// The names of <typeparamref name="TEnum"/>, each in backticks, separated by commas.
    /// </summary>
    internal static string ListEnumNames<TEnum>() where TEnum : struct, Enum =>
        string.Join(", ", Enum.GetNames<TEnum>().Select(name => "`" + name + "`"));
}
