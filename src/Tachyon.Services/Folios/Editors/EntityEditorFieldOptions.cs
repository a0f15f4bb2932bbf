/*
 * Bundles what an entity editor field is built from: its editor, the entities it edits and its
 * source, all required, with an optional choices pager, name trait, default, preset and seed, each
 * set once through an init accessor.
 */
using OneOf;
using Tachyon.Data;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Views;

namespace Tachyon.Services.Folios.Editors;

public class EntityEditorFieldOptions
{
    readonly IViewPerspectivePager? choicesPager;
    readonly object? @default;
    readonly IEntityEditor editor;
    readonly IReadOnlyList<IDynamoEntity> entities;
    readonly IViewEntry? entry;
    readonly bool hasSeed;
    readonly IDynamoTrait? nameTrait;
    readonly object? preset;
    readonly object? seed;
    /// <summary>
    /// Holds either an intrinsic value or a trait, never both; callers branch on which case it
    /// carries.
    /// </summary>
    readonly OneOf<IntrinsicValue, IDynamoTrait> source;

    public IViewPerspectivePager? ChoicesPager { get => choicesPager; init => choicesPager = value; }

    public object? Default { get => @default; init => @default = value; }

    public required IEntityEditor Editor { get => editor; init => editor = value; }

    public required IReadOnlyList<IDynamoEntity> Entities { get => entities; init => entities = value; }

    public IViewEntry? Entry { get => entry; init => entry = value; }

    /// <summary>
    /// Kept apart from Seed, so a null Seed alone does not tell whether a seed was given.
    /// </summary>
    public bool HasSeed { get => hasSeed; init => hasSeed = value; }

    /// <summary>
    /// When true, the field must have a value (the name of the entities, or an intrinsic value they need).
    /// </summary>
    public bool IsRequired { get; init; }

    public IDynamoTrait? NameTrait { get => nameTrait; init => nameTrait = value; }

    public object? Preset { get => preset; init => preset = value; }

    public object? Seed { get => seed; init => seed = value; }

    public required OneOf<IntrinsicValue, IDynamoTrait> Source { get => source; init => source = value; }
}
