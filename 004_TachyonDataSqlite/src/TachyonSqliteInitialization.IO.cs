using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using MessagePack;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// I/O operations for exported and imported Tachyon workspaces in SQLite format.
    /// </summary>
    public static class SqliteFolios
    {
        /// <summary>
        /// SQLite error code for database corruption.
        /// </summary>
        private const int sqliteCorruptErrorCode = 11;

        /// <summary>
        /// SQLite error code for an invalid database file.
        /// </summary>
        private const int sqliteNotADatabaseErrorCode = 26;

        /// <summary>
        /// Change set types which indicate the value was known to be declared by the initialization file rather than a composition's recorded change set.
        /// </summary>
        private static readonly IReadOnlySet<DynamoChangeSetType> initializationChangeSetTypes = new HashSet<DynamoChangeSetType>
        {
            DynamoChangeSetType.CompositionInitialization,
            DynamoChangeSetType.DirectoryInitialization,
            DynamoChangeSetType.InitializationFile,
            DynamoChangeSetType.WorkspaceInitialization,
        };

        /// <summary>
        /// Reads all handler migration ids recorded by the migration history table.
        /// </summary>
        /// <param name="dbContext">
        /// The database context in which the migration history table resides.
        /// </param>
        /// <param name="cancellationToken">
        /// The async cancellation token.
        /// </param>
        /// <returns>
        /// A read-only list containing all the applied handler migration ids.
        /// </returns>
        internal static async Task<IReadOnlyList<string>> ReadAppliedMigrationsAsync(SqliteDbContext dbContext,
            CancellationToken cancellationToken)
        {
            // Only ids this build knows are counted, so a file whose history lists only unknown
            // migrations counts as having none.
            var knownMigrations = new HashSet<string>(dbContext.Database.GetMigrations());
            return (await dbContext.Database.GetAppliedMigrationsAsync(cancellationToken).ConfigureAwait(false)).Where(
                migration => knownMigrations.Contains(migration)).ToList();
        }

        /// <summary>
        /// Performs a SQLite <c>VACUUM INTO</c> command, creating a compacted copy of the database at its current state.
        /// </summary>
        /// <param name="source">
        /// The file(info) of the Tachyon folio to be copied.
        /// </param>
        /// <param name="destinationPath">
        /// The destination path to create a compacted copy of the database in.
        /// </param>
        /// <param name="cancellationToken">
        /// The async cancellation token.
        /// </param>
        /// <returns>
        /// A task representing the async operation.
        /// </returns>
        /// <exception cref="IOException">
        /// The database is corrupt or malformed.
        /// </exception>
        private static async Task VacuumIntoAsync(FileInfo source, string destinationPath, CancellationToken cancellationToken)
        {
            // ReadWrite mode keeps a missing source from being silently created as an empty
            // database, which would then export as blank.
            var connectionStringBuilder = new SqliteConnectionStringBuilder()
            {
                DataSource = source.FullName,
                Mode = SqliteOpenMode.ReadWrite,
            };
            using var connection = new SqliteConnection(connectionStringBuilder.ConnectionString);
            await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
            using var command = connection.CreateCommand();
            // The destination is bound as a parameter rather than spliced into the SQL, so quotes
            // in the path cannot break the statement.
            command.CommandText = "VACUUM INTO @destinationPath;";
            command.Parameters.Add(new SqliteParameter("@destinationPath", destinationPath));
            try
            {
                await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (SqliteException ex) when (ex.SqliteErrorCode is sqliteCorruptErrorCode or sqliteNotADatabaseErrorCode)
            {
                throw new IOException("Cannot export Tachyon workspace because the database is corrupt or malformed.", ex);
            }
        }

        /// <summary>
        /// Exports the Tachyon folio at <paramref name="folio"/> to a compacted SQLite copy at <paramref name="destination"/>,
        /// overwriting any existing file there.
        /// </summary>
        /// <param name="folio">
        /// The file(info) of the Tachyon folio to be exported.
        /// </param>
        /// <param name="destination">
        /// The export destination's file(info).
        /// </param>
        /// <param name="cancellationToken">
        /// The async cancellation token.
        /// </param>
        public static async Task ExportAsync(FileInfo folio, FileInfo destination, CancellationToken cancellationToken = default)
        {
            if (!folio.Exists)
                throw new FileNotFoundException($"Tachyon folio does not exist: {folio.FullName}", folio.FullName);
            Directory.CreateDirectory(destination.DirectoryName);
            // VACUUM INTO fails if the target file already exists, so any earlier file must be
            // removed first; a missing file is not an error for Delete.
            destination.Delete();
            await VacuumIntoAsync(folio, destination.FullName, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Imports an external Tachyon workspace at <paramref name="source"/> to a
        /// <see cref="SqliteFiles.Extension">SQLite file extension</see> file at <paramref name="destination"/>,
        /// overwriting any existing file there.
        /// </summary>
        /// <param name="source">
        /// The file(info) of the incoming Tachyon workspace to be imported.
        /// </param>
        /// <param name="destination">
        /// The import destination's file(info).
        /// </param>
        /// <param name="cancellationToken">
        /// The async cancellation token.
        /// </param>
        public static async Task ImportAsync(FileInfo source, FileInfo destination, CancellationToken cancellationToken = default)
        {
            if (!source.Exists)
                throw new FileNotFoundException($"Tachyon source workspace does not exist: {source.FullName}", source.FullName);
            var destinationPath = destination.FullName;
            Directory.CreateDirectory(destination.DirectoryName);
            destination.Delete();
            // The source is copied before validation, so an invalid source still leaves a
            // compacted copy at the destination when the check below throws.
            await VacuumIntoAsync(source, destinationPath, cancellationToken).ConfigureAwait(false);
            using var dbContext = new SqliteDbContext(new DbContextOptionsBuilder<SqliteDbContext>().UseSqlite(
                new SqliteConnectionStringBuilder() { DataSource = destinationPath }.ConnectionString).Options);
            // A file with no recognised applied migrations is rejected as not a workspace, even
            // when SQLite itself can open it.
            if ((await ReadAppliedMigrationsAsync(dbContext, cancellationToken).ConfigureAwait(false)).Count == 0)
                throw new IOException(
                    $"Cannot import Tachyon workspace at '{source.FullName}' because it is not a valid Tachyon workspace.");
            // Switches the imported copy to rollback-journal mode so it stays a single
            // self-contained file.
            await dbContext.Database.ExecuteSqlAsync($"PRAGMA journal_mode=DELETE;", cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes a Tachyon library snapshot as a <see cref="SqliteFiles.Extension">SQLite file extension</see> Tachyon
        /// folio to <paramref name="destination"/>.
        /// </summary>
        /// <param name="snapshot">
        /// The workspace to be saved in its new target.
        /// </param>
        /// <param name="perspectivePersonId">
        /// The ID of the person whose <see cref="CurrentPersonPerspective"/> this snapshot was generated from, to be recorded in workspace metadata.
        /// </param>
        /// <param name="destination">
        /// The folio's target stream.
        /// </param>
        /// <param name="cancellationToken">
        /// The async cancellation token.
        /// </param>
        /// <returns>
        /// A task representing the async operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="snapshot"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="perspectivePersonId"/> does not belong to a <see cref="Person"/> in <paramref name="snapshot"/>'s
        /// <see cref="WorkspaceSnapshot.Library"/>.<br/>
        /// - or -<br/>
        /// <paramref name="destination"/> does not support writing.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        /// <paramref name="destination"/> is closed.
        /// </exception>
        /// <exception cref="IOException">
        /// An I/O error occurred.
        /// </exception>
        /// <exception cref="OperationCanceledException">
        /// <paramref name="cancellationToken"/> is canceled.
        /// </exception>
        public static async Task WriteAsync(WorkspaceSnapshot snapshot, Guid perspectivePersonId, Stream destination,
            CancellationToken cancellationToken = default)
        {
            if (snapshot is null)
                throw new ArgumentNullException(nameof(snapshot));
            // Checked before any file is created, so a bad id leaves nothing behind.
            if (!snapshot.Library.People.Any(person => person.Id == perspectivePersonId))
                throw new ArgumentException($"'{nameof(perspectivePersonId)}' does not belong to a person in the snapshot's library.",
                    nameof(perspectivePersonId));
            if (!destination.CanWrite)
                throw new ArgumentException($"'{nameof(destination)}' does not support writing.", nameof(destination));
            // The database is built in a temporary file and only copied to the stream once
            // complete, because SQLite needs a real file to write to.
            var dbFile = Path.GetTempFileName();
            try
            {
                using (var dbContext = new SqliteDbContext(new DbContextOptionsBuilder<SqliteDbContext>().UseSqlite(
                    new SqliteConnectionStringBuilder() { DataSource = dbFile }.ConnectionString).Options))
                {
                    // Migrations create the schema and history table that import later relies on
                    // to recognise a valid workspace.
                    await dbContext.Database.MigrateAsync(cancellationToken).ConfigureAwait(false);
                    using (var transaction = await dbContext.Database.BeginTransactionAsync(cancellationToken).ConfigureAwait(false))
                    {
                        await WriteSnapshotAsync(dbContext, snapshot, perspectivePersonId, cancellationToken).ConfigureAwait(false);
                        await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
                // The context is disposed before reading, so its connection no longer holds the
                // file while it is copied.
                using (var dbStream = File.OpenRead(dbFile))
                    await dbStream.CopyToAsync(destination, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Runs on success and failure alike, so the temporary file never outlives the
                // call.
                File.Delete(dbFile);
            }
        }

        /// <summary>
        /// Writes the specified Tachyon library snapshot into the specified database's tables.
        /// </summary>
        /// <param name="dbContext">
        /// The destination database.
        /// </param>
        /// <param name="snapshot">
        /// The library snapshot to save to <paramref name="dbContext"/>.
        /// </param>
        /// <param name="perspectivePersonId">
        /// The ID of the person whose <see cref="CurrentPersonPerspective"/> this snapshot was generated from, to be recorded in workspace metadata.
        /// </param>
        /// <param name="cancellationToken">
        /// The async cancellation token.
        /// </param>
        /// <returns>
        /// A task representing the async operation.
        /// </returns>
        private static async Task WriteSnapshotAsync(SqliteDbContext dbContext, WorkspaceSnapshot snapshot, Guid perspectivePersonId,
            CancellationToken cancellationToken)
        {
            // Rollback-journal mode keeps the result a single file, so the copied stream carries
            // the whole database with no side files.
            await dbContext.Database.ExecuteSqlAsync($"PRAGMA journal_mode=DELETE;", cancellationToken).ConfigureAwait(false);
            dbContext.WorkspaceGuidMetadata.Add(new SqliteWorkspaceGuidMetadatum(perspectivePersonId));
            // Patterned actions are left out of the Actions table.
            foreach (var action in snapshot.Library.Actions)
                if (action.Type != ActionType.Patterned)
                    dbContext.Actions.Add(new SqliteAction(action.Id, action.Name, action.Type));
            foreach (var pattern in snapshot.Library.ActionPatterns)
                dbContext.ActionPatterns.Add(new SqliteActionPattern(pattern.Id, pattern.Name, pattern.Definition));
            foreach (var pattern in snapshot.Library.FormulaPatterns)
                dbContext.FormulaPatterns.Add(new SqliteFormulaPattern(default, pattern));
            dbContext.Statuses.AddRange(
                snapshot.Library.Statuses.Select(status => new SqliteStatus(status.Id, status.Name)));
            dbContext.Traits.AddRange(snapshot.Library.Traits.Select(trait => new SqliteTrait(trait.Id, trait.Name)));
            var traits = new Dictionary<Guid, SqliteTrait>();
            // Each lookup is filled from the change tracker's Local view right after AddRange, so
            // it holds exactly the entities just added; a duplicate id throws in Dictionary.Add.
            foreach (var sqliteTrait in dbContext.Traits.Local)
                traits.Add((Guid)sqliteTrait.Id, sqliteTrait);
            dbContext.ListValues.AddRange(snapshot.Library.Traits.SelectMany(trait => trait.ListValues.Select(
                listValue => new SqliteListValue(listValue.Id, (Guid)trait.Id))));
            var listValues = new Dictionary<Guid, SqliteListValue>();
            foreach (var sqliteListValue in dbContext.ListValues.Local)
                listValues.Add((Guid)sqliteListValue.Id, sqliteListValue);
            dbContext.People.AddRange(
                snapshot.Library.People.Select(person => new SqlitePerson((Guid)person.Id)));
            var people = new Dictionary<Guid, SqlitePerson>();
            foreach (var sqlitePerson in dbContext.People.Local)
                people.Add((Guid)sqlitePerson.Id, sqlitePerson);
            dbContext.WorkItems.AddRange(snapshot.Library.WorkItems.Select(
                workItem => new SqliteWorkItem((Guid)workItem.Id, workItem.Index, workItem.Name, (Guid)workItem.Action.Id)));
            var workItems = new Dictionary<Guid, SqliteWorkItem>();
            foreach (var sqliteWorkItem in dbContext.WorkItems.Local)
                workItems.Add((Guid)sqliteWorkItem.Id, sqliteWorkItem);
            dbContext.Assignments.AddRange(snapshot.Library.WorkItems.SelectMany(
                workItem => workItem.Assignments.Select(
                    assignment => new SqliteAssignment((Guid)assignment.Person.Id, (Guid)workItem.Id))));
            var assignments = new Dictionary<Guid, SqliteAssignment>();
            foreach (var sqliteAssignment in dbContext.Assignments.Local)
                assignments.Add((Guid)sqliteAssignment.AssignmentId, sqliteAssignment);
            // The index from Select records each predecessor's position, so lineage order is kept;
            // for example the third predecessor is stored with index 2.
            dbContext.PresetLineage.AddRange(
                snapshot.Library.Actions.SelectMany(action => action.Predecessors.Select(
                    (predecessor, index) => new SqlitePresetAncestor((Guid)action.Id, index, (Guid)predecessor.Id))));
            dbContext.PresetLineage.AddRange(
                snapshot.Library.Traits.SelectMany(trait => trait.Predecessors.Select(
                    (ancestor, index) => new SqlitePresetAncestor((Guid)trait.Id, index, (Guid)ancestor.Id))));
            dbContext.TimeSlices.AddRange(
                snapshot.Library.WorkSchedules.SelectMany(schedule => schedule.TimeSlices.Select(slice => new SqliteTimeSlice((Guid)slice.Id,
                    schedule.Assignment.Person, schedule.Assignment.Action, schedule.Assignment.WorkItem, schedule.Repeating, slice.StartTime,
                    slice.StopTime))));
            var timeSlices = new Dictionary<Guid, SqliteTimeSlice>();
            foreach (var sqliteTimeSlice in dbContext.TimeSlices.Local)
                timeSlices.Add((Guid)sqliteTimeSlice.Id, sqliteTimeSlice);
            // These sequences are lazy; they are enumerated in the loop below, after every lookup
            // is filled, and an id missing from its lookup throws KeyNotFoundException there.
            var traitValueSets = snapshot.Library.Traits.Select(trait => (trait.Id, trait.Values,
                new Action<SqliteTraitValue>(traits[trait.Id].TraitValues.Add)));
            var listValueSets = snapshot.Library.ListValues.Select(listValue => (listValue.Id, listValue.Values,
                new Action<SqliteTraitValue>(listValues[listValue.Id].TraitValues.Add)));
            var personSets = snapshot.Library.People.Select(person => (person.Id, person.Values,
                new Action<SqliteTraitValue>(people[person.Id].TraitValues.Add)));
            var workItemSets = snapshot.Library.WorkItems.Select(workItem => (workItem.Id, workItem.Values,
                new Action<SqliteTraitValue>(workItems[workItem.Id].TraitValues.Add)));
            var assignmentSets = snapshot.Library.Assignments.Select(assignment => (assignment.Id, assignment.Values,
                new Action<SqliteTraitValue>(assignments[assignment.Id].TraitValues.Add)));
            var timeSliceSets = snapshot.Library.WorkSchedules.SelectMany(
                schedule => schedule.TimeSlices.Select(timeSlice => (timeSlice.Id, timeSlice.Values,
                    new Action<SqliteTraitValue>(timeSlices[timeSlice.Id].TraitValues.Add))));
            // Owner ids are discarded; each tuple's delegate already adds to the right owner's
            // TraitValues collection.
            var traitValues = traitValueSets.Concat(listValueSets).Concat(personSets).Concat(workItemSets).Concat(assignmentSets).Concat(
                timeSliceSets);
            foreach (var (_, values, addTraitValue) in traitValues)
            {
                foreach (var (traitId, traitValue) in values)
                    addTraitValue(new SqliteTraitValue(
                        (Guid)traitValue.Id, traits[traitId], traitValue.SetExplicitly, traitValue.Value));
            }
            // Timing time slices are collected here and linked only after the first save, because
            // people and time slices refer to each other and both rows must exist before the
            // person can point at its slice.
            var personTimingTimeSlices = new List<(SqlitePerson personEntity, Guid timingTimeSliceId)>();
            foreach (var person in snapshot.Library.People)
            {
                if (person.TimingTimeSlice is not null)
                    personTimingTimeSlices.Add((people[person.Id], person.TimingTimeSlice.Id));
            }
            // First save inserts all rows with no person-to-slice links set.
            await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
            foreach (var (personEntity, timingTimeSliceId) in personTimingTimeSlices)
                personEntity.TimingTimeSliceId = timingTimeSliceId;
            // Second save fills in the timing time slice ids; both saves run inside the caller's
            // transaction, so a failure rolls back both.
            await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
