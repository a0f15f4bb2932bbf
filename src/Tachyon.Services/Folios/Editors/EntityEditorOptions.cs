/*
 * Gathers what an entity editor is opened with: the required entity ids and scope, plus optional
 * defaults and presets keyed by intrinsic value, trait values keyed by id, field name and display
 * order trait ids, and a staging callback.
 */
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

public class EntityEditorOptions
{
    /// <summary>
    /// ChoiceFor and TraitFor are both optional; either, both or neither may be set, as nothing
    /// here ties them together.
    /// </summary>
    readonly IEntityEditorField? choiceFor;
    readonly IReadOnlyDictionary<IntrinsicValue, object?>? defaults;
    readonly IReadOnlyList<Guid> entityIds;
    readonly Guid? fieldDisplayOrderTraitId;
    readonly Guid? fieldNameTraitId;
    readonly IReadOnlyDictionary<IntrinsicValue, object?>? presets;
    readonly IEntityScope scope;
    readonly Action<IReadOnlyDictionary<Guid, StagedTraitValue>>? stage;
    readonly IEntityEditor? traitFor;
    readonly IReadOnlyDictionary<Guid, object?>? traitValues;

    public IEntityEditorField? ChoiceFor { get => choiceFor; init => choiceFor = value; }

    public IReadOnlyDictionary<IntrinsicValue, object?>? Defaults { get => defaults; init => defaults = value; }

    /// <summary>
    /// Required, but it may be empty; nothing here checks its count or looks for duplicates.
    /// </summary>
    public required IReadOnlyList<Guid> EntityIds { get => entityIds; init => entityIds = value; }

    public Guid? FieldDisplayOrderTraitId { get => fieldDisplayOrderTraitId; init => fieldDisplayOrderTraitId = value; }

    public Guid? FieldNameTraitId { get => fieldNameTraitId; init => fieldNameTraitId = value; }

    public IReadOnlyDictionary<IntrinsicValue, object?>? Presets { get => presets; init => presets = value; }

    public required IEntityScope Scope { get => scope; init => scope = value; }

    public Action<IReadOnlyDictionary<Guid, StagedTraitValue>>? Stage { get => stage; init => stage = value; }

    public IEntityEditor? TraitFor { get => traitFor; init => traitFor = value; }

    public IReadOnlyDictionary<Guid, object?>? TraitValues { get => traitValues; init => traitValues = value; }
}
