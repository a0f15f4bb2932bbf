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
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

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
            // A file with no tables is rejected as not a workspace, even when SQLite itself can
            // open it.
            if (!await dbContext.Database.GetService<IRelationalDatabaseCreator>().HasTablesAsync(cancellationToken).ConfigureAwait(false))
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
            if (!snapshot.People.Any(person => person.Id == perspectivePersonId))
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
                    new SqliteConnectionStringBuilder() { DataSource = dbFile, Pooling = false }.ConnectionString).Options))
                {
                    // The schema is created as for a new workspace.
                    await dbContext.Database.EnsureCreatedAsync(cancellationToken).ConfigureAwait(false);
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
            dbContext.WorkspaceMetadata.Add(new SqliteWorkspaceGuidMetadatum { Key = WorkspaceMetadatumKey.PerspectivePersonId, Value = perspectivePersonId });
            foreach (var (key, value) in snapshot.Metadata)
                if (key is not WorkspaceMetadatumKey.PerspectivePersonId)
                    dbContext.WorkspaceMetadata.Add(new SqliteWorkspaceGuidMetadatum { Key = key, Value = value });
            foreach (var action in snapshot.Actions)
                dbContext.Actions.Add(new SqliteAction(action));
            foreach (var pattern in snapshot.ActionPatterns)
                dbContext.ActionPatterns.Add(new SqliteActionPattern(pattern));
            foreach (var pattern in snapshot.FormulaPatterns)
                dbContext.FormulaPatterns.Add(new SqliteFormulaPattern(default, pattern));
            dbContext.Statuses.AddRange(
                snapshot.Statuses.Select(status => new SqliteStatus(status)));
            dbContext.TimingFormulas.AddRange(snapshot.TimingFormulas.Select(timingFormula => new SqliteTimingFormula(timingFormula)));
            // The index from Select records each predecessor's position, so lineage order is kept;
            // for example the third predecessor is stored with index 2.
            dbContext.PresetLineage.AddRange(
                snapshot.PresetLineage.Select((ancestor, index) => new SqlitePresetAncestor { Ordinal = index, Ancestor = ancestor }));
            // The change sets create the entities one after another, each saved before the next,
            // because people and time slices refer to each other and both rows must exist before the
            // person can point at its slice.
            foreach (var changeSet in snapshot.ChangeSets)
            {
                await SqliteDataStore.ApplyChangeSetAsync(dbContext, changeSet).ConfigureAwait(false);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
            }
            foreach (var view in snapshot.Views)
            {
                var sqliteView = dbContext.Views.Add(new SqliteView { Id = view.Id, ViewDomain = view.Domain, IsSystem = view.IsSystem, Name = view.Name, Predicate = view.Predicate!, Visibility = view.Visibility!, IsAlertingByDefault = view.IsAlertingByDefault }).Entity;
                var columns = view.Columns.ToDictionary(column => column.Id, column => dbContext.ViewColumns.Add(new SqliteViewColumn { Id = column.Id, View = sqliteView, Name = column.Name, Display = column.Display }).Entity);
                var parameters = view.Parameters.ToDictionary(parameter => parameter.Id, parameter => dbContext.ViewParameters.Add(new SqliteViewParameter { Id = parameter.Id, View = sqliteView, Name = parameter.Name, DataType = parameter.DataType, TraitId = parameter.TraitId }).Entity);
                foreach (var perspective in view.Perspectives)
                {
                    var sqlitePerspective = dbContext.ViewPerspectives.Add(new SqliteViewPerspective { Id = perspective.Id, View = sqliteView, PersonId = perspective.PersonId, OrderingFormula = perspective.OrderingFormula!, OrderingDescending = perspective.OrderingDescending, Chart = perspective.Chart! }).Entity;
                    dbContext.ViewPerspectiveColumns.AddRange(perspective.OrderedColumnIds.Select((columnId, order) => new SqliteViewPerspectiveColumn { Perspective = sqlitePerspective, Column = columns[columnId], Order = order }));
                    dbContext.ViewParameterValues.AddRange(perspective.ParameterValues.Select(value => new SqliteViewParameterValue { Perspective = sqlitePerspective, Parameter = parameters[value.Key], Value = value.Value }));
                }
            }
            // The people were created by the change sets, so they are tracked here already.
            foreach (var person in snapshot.People)
            {
                var sqlitePerson = dbContext.People.Find(person.Id)!;
                if (person.WorkSchedule is not null)
                    dbContext.WorkSchedules.Add(new SqliteWorkSchedule { Person = sqlitePerson, Schedule = person.WorkSchedule });
                if (person.SwitchViewId is Guid switchViewId)
                    dbContext.PersonSwitchViews.Add(new SqlitePersonSwitchView { Person = sqlitePerson, ViewId = switchViewId });
                dbContext.PersonStatusAlerting.AddRange(person.StatusAlerting.Select(alerting => new SqlitePersonStatusAlerting { Person = sqlitePerson, Status = dbContext.Statuses.Find(alerting.Key), IsAlerting = alerting.Value }));
                dbContext.PersonViewAlerting.AddRange(person.ViewAlerting.Select(alerting => new SqlitePersonViewAlerting { Person = sqlitePerson, View = dbContext.Views.Find(alerting.Key), IsAlerting = alerting.Value }));
                dbContext.PersonTimingFormulas.AddRange(person.TimingFormulas.Select(timingFormula => new SqlitePersonTimingFormula { Person = sqlitePerson, Kind = timingFormula.Key, TimingFormulaId = timingFormula.Value }));
                // Tiles are ordered in steps of 100, as SqliteDataStore.SetPersonDashboardAsync stores them.
                dbContext.PersonDashboardTiles.AddRange(person.DashboardTiles.Select((tile, index) => new SqliteDashboardTile
                {
                    Id = tile.Id,
                    Order = (index + 1) * 100,
                    Person = sqlitePerson,
                    Status = tile is DashboardStatusTile statusTile ? dbContext.Statuses.Find(statusTile.StatusId) : null!,
                    View = tile is DashboardChartTile chartTile ? dbContext.Views.Find(chartTile.ViewId) : null!,
                    Chart = (tile as DashboardChartTile)?.Chart!
                }));
            }
            dbContext.WorkSchedules.Add(new SqliteWorkSchedule { Schedule = snapshot.DefaultWorkSchedule });
            await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
