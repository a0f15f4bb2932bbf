using System;
using System.Collections.Generic;
using Tachyon.Data;
using Tachyon.Services.Dynamo;

namespace Tachyon.Services.Folios;

/// <summary>
/// Converting the content of a Grindstone 4 database into a preset to restore in a clean folio.
/// </summary>
internal static class FolioGrindstone4Import {
    /// <summary>
    /// A duplicated source ID means the database is corrupt, so the records are refused.
    /// </summary>
    internal static void EnsureDistinctIds<T>(IEnumerable<T> records, Func<T, Guid> id, string kind) {
        // HashSet.Add returns false for an ID already seen, so the first repeat is found in one
        // pass.
        var ids = new HashSet<Guid>();
        // The records are enumerated only once, though the failing ID is read again for the
        // message.
        foreach (var record in records)
            if (!ids.Add(id(record)))
                throw new System.IO.InvalidDataException($"the database has more than one {kind} {id(record)}");
    }
    /// <summary>
    /// What the importer will register – as a preset – for its confirmation.
    /// </summary>
    internal sealed record Plan(
        PresetDocument Preset,
        string PersonName,
        IReadOnlyList<IDynamoChangeSet> ChangeSets,
        IReadOnlyList<string> ViewsLeftBehind,
        IReadOnlyList<string> ColumnsLeftBehind);
}
