using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using MessagePack;

#pragma warning disable CS8618 // Non-nullable field must contain a value when exiting constructor

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// Database context for Tachyon workspaces stored in SQLite format.
    /// </summary>
    /// <param name="options"> The options naming the workspace file to connect to. </param>
    public class SqliteDbContext(DbContextOptions<SqliteDbContext> options) : DbContext(options)
    {
        /// <summary>
        /// The contract types stored whole in one column each, as MessagePack.
        /// </summary>
        static readonly Type[] messagePackColumnTypes =
        [
            typeof(ActionPattern), typeof(ActionTarget), typeof(ChartDefinition), typeof(FormulaPattern), typeof(IEntityScope), typeof(IFormulaNode),
            typeof(IReadOnlyList<ActionWrite>), typeof(ITraitSubject), typeof(ITraitValue), typeof(IViewDomain), typeof(IViewEntryValue), typeof(PersonAway),
            typeof(PresetAncestor), typeof(WorkSchedule)
        ];

        /// <inheritdoc/>
        public DbSet<SqliteActionPattern> ActionPatterns { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteAction> Actions { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteAssignment> Assignments { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteDashboardTile> PersonDashboardTiles { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteFormulaPattern> FormulaPatterns { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteListValue> ListValues { get; set; }

        /// <inheritdoc/>
        public DbSet<SqlitePerson> People { get; set; }

        /// <inheritdoc/>
        public DbSet<SqlitePersonSwitchView> PersonSwitchViews { get; set; }

        /// <inheritdoc/>
        public DbSet<SqlitePersonStatusAlerting> PersonStatusAlerting { get; set; }

        /// <inheritdoc/>
        public DbSet<SqlitePersonTimingFormula> PersonTimingFormulas { get; set; }

        /// <inheritdoc/>
        public DbSet<SqlitePersonViewAlerting> PersonViewAlerting { get; set; }

        /// <inheritdoc/>
        public DbSet<SqlitePresetAncestor> PresetLineage { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteStatus> Statuses { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteTimeSlice> TimeSlices { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteTimingFormula> TimingFormulas { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteTrait> Traits { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteTraitValue> TraitValues { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteViewColumn> ViewColumns { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteViewParameter> ViewParameters { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteViewParameterValue> ViewParameterValues { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteViewPerspective> ViewPerspectives { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteViewPerspectiveColumn> ViewPerspectiveColumns { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteView> Views { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteWorkItem> WorkItems { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteWorkSchedule> WorkSchedules { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteWorkspaceGuidMetadatum> WorkspaceMetadata { get; set; }

        /// <inheritdoc/>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            foreach (var type in messagePackColumnTypes)
                configurationBuilder.Properties(type).HaveConversion(typeof(MessagePackValueConverter<>).MakeGenericType(type));
        }

        /// <inheritdoc/>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            foreach (var entityType in modelBuilder.Model.GetEntityTypes())
            {
                // A contract value may be null wherever its contract allows it.
                foreach (var property in entityType.GetProperties().Where(property => messagePackColumnTypes.Contains(property.ClrType)))
                    property.IsNullable = true;
                // Removing a row removes what hangs from it, so bulk deletes need no follow-up.
                foreach (var foreignKey in entityType.GetForeignKeys())
                    foreignKey.DeleteBehavior = DeleteBehavior.Cascade;
            }
            // A person outlives the time slice they were timing.
            modelBuilder.Entity<SqlitePerson>().HasOne(person => person.TimingTimeSlice).WithMany().OnDelete(DeleteBehavior.SetNull);
        }

        /// <summary>
        /// Stores a contract value as MessagePack, written and read with Tachyon.Data's options.
        /// </summary>
        class MessagePackValueConverter<T>() : ValueConverter<T, byte[]>(
            value => MessagePackSerializer.Serialize(value, KeyedObjectResolver.Options, default),
            bytes => MessagePackSerializer.Deserialize<T>(bytes, KeyedObjectResolver.Options, default));
    }
}
