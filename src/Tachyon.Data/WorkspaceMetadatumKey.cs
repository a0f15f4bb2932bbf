/*
 * Names the keys for the Guid workspace metadata that IDataStore reads and writes.
 */
namespace Tachyon.Data;

public enum WorkspaceMetadatumKey
{
    PerspectivePersonId,
    TraitFieldNameTraitId,
    TraitSelectionNameTraitId,
    TraitFieldDisplayOrderTraitId,
    WorkItemNameTraitId,
    DefaultTimingReadoutId,
    DefaultTimingLabelId,
    PersonNameTraitId
}
