using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#pragma warning disable CS8618 // Non-nullable field must contain a value when exiting constructor

namespace Tachyon.Data.Sqlite
{
    /// <summary>
    /// Database context for Tachyon workspaces stored in SQLite format.
    /// </summary>
    public class SqliteDbContext : DbContext
    {
        /// <inheritdoc/>
        public DbSet<SqliteActionPattern> ActionPatterns { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteAction> Actions { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteAssignment> Assignments { get; set; }

        /// <inheritdoc/>
        public DbSet<SqliteDashboardTile> DashboardTiles { get; set; }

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
        public DbSet<SqliteWorkspaceGuidMetadatum> WorkspaceGuidMetadata { get; set; }
    }
}
