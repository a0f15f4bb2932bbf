/*
 * Applies formula deletions, updates and creations, then the Readout and Label defaults, as one
 * SQLite transaction. The defaults are key–value rows in WorkspaceMetadata that are found by key
 * and either updated or created. Null collections and a null DefaultFormulaIds count as empty.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Storage;

namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask ApplyTimingFormulaChangesAsync(TimingFormulaChanges changes)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync().ConfigureAwait(false))
        {
            await using (var dbTransaction = await dbContext.Database.BeginTransactionAsync().ConfigureAwait(false))
            {
                // Order matters: delete first, then update surviving formulas, then add new ones,
                // then set the Readout and Label defaults, all in one transaction.
                var deletedFormulaIds = changes.DeletedFormulaIds ?? [];
                // ExecuteDeleteAsync runs at once inside the transaction, so updates below for
                // deleted Ids find nothing and are skipped.
                if (deletedFormulaIds.Count > 0)
                    _ = await dbContext.TimingFormulas.Where(a => deletedFormulaIds.Contains(a.Id)).ExecuteDeleteAsync().ConfigureAwait(false);
                foreach (var updatedTimingFormula in changes.UpdatedFormulas ?? [])
                {
                    // A formula that is missing is skipped silently; SetValues copies the
                    // properties with matching names onto the tracked entity.
                    if (await dbContext.TimingFormulas.GetByIdAsync(updatedTimingFormula.Id).ConfigureAwait(false) is SqliteTimingFormula timingFormula)
                        dbContext.Entry(timingFormula).CurrentValues.SetValues(updatedTimingFormula);
                }
                // A null CreatedFormulas makes the comparison null, which counts as false.
                if (changes.CreatedFormulas?.Count > 0)
                {
                    foreach (var timingFormula in changes.CreatedFormulas)
                        _ = await dbContext.TimingFormulas.AddAsync(new(timingFormula)).ConfigureAwait(false);
                }
                // A missing Readout id leaves the stored default unchanged; this method
                // never clears it.
                if (changes.DefaultFormulaIds?.TryGetValue(TimingFormulaKind.Readout, out var readoutFormulaId) is true)
                {
                    // FindAsync looks up the row by its key, checking entities this context
                    // already tracks before it queries.
                    var gotWorkspaceMetadatum = await dbContext.FindAsync<SqliteWorkspaceGuidMetadatum>(WorkspaceMetadatumKey.DefaultTimingReadoutId).ConfigureAwait(false);
                    // If there is no row for this key yet, one is created. Otherwise the tracked
                    // row's Value is changed, and the save below writes it.
                    if (gotWorkspaceMetadatum is null)
                    {
                        var workspaceMetadatum = new SqliteWorkspaceGuidMetadatum
                        {
                            Key = WorkspaceMetadatumKey.DefaultTimingReadoutId,
                            Value = readoutFormulaId
                        };
                        _ = await dbContext.WorkspaceMetadata.AddAsync(workspaceMetadatum).ConfigureAwait(false);
                    }
                    else
                        gotWorkspaceMetadatum.Value = readoutFormulaId;
                }
                // Same rule as the Readout default: no id means no change, never removal.
                if (changes.DefaultFormulaIds?.TryGetValue(TimingFormulaKind.Label, out var labelFormulaId) is true)
                {
                    // Same steps as for Readout, but under the Label key.
                    var gotWorkspaceMetadatum = await dbContext.FindAsync<SqliteWorkspaceGuidMetadatum>(WorkspaceMetadatumKey.DefaultTimingLabelId).ConfigureAwait(false);
                    if (gotWorkspaceMetadatum is null)
                    {
                        var workspaceMetadatum = new SqliteWorkspaceGuidMetadatum
                        {
                            Key = WorkspaceMetadatumKey.DefaultTimingLabelId,
                            Value = labelFormulaId
                        };
                        _ = await dbContext.WorkspaceMetadata.AddAsync(workspaceMetadatum).ConfigureAwait(false);
                    }
                    else
                        gotWorkspaceMetadatum.Value = labelFormulaId;
                }
                // One save writes the updates, the inserts and both defaults. The commit then
                // joins them to the delete that ran earlier.
                await dbContext.SaveChangesAsync().ConfigureAwait(false);
                await dbTransaction.CommitAsync().ConfigureAwait(false);
            }
        }
    }
}
