/*
 * Exposes the ids of the entities being modified or to be created.
 */
using Tachyon.Data;
using Tachyon.Services.Editors;

namespace Tachyon.Services.Folios.Editors;

partial class FolioEntityEditor
{
	public IReadOnlyList<Guid> EntityIds => entityIds;
}
