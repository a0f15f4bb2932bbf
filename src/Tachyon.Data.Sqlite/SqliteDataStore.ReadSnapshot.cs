/*
 * Builds a full WorkspaceSnapshot from the file. It takes the core change sets from
 * ReadCoreChangeSetsAsync, then reads views with their columns and parameters, perspectives with
 * their columns, and parameter values, and joins them in memory by view and perspective ID.
 * Per-person settings, definitions, metadata, preset lineage and the default work schedule come
 * from the store's other read methods.
 */
namespace Tachyon.Data.Sqlite;

public partial class SqliteDataStore
{
    /// <inheritdoc/>
    public async ValueTask<WorkspaceSnapshot> ReadSnapshotAsync(CancellationToken cancellationToken = default)
    {
        await using (var dbContext = await dbContextFactory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false))
        {
            // Only the change sets are kept; the timing ends are discarded.
            var (changeSets, _) = await ReadCoreChangeSetsAsync(dbContext, cancellationToken).ConfigureAwait(false);
            // The three queries below are untracked, and they load every view, perspective and
            // parameter value at once for the in-memory joins.
            var views = await dbContext.Views.AsNoTracking().Include(view => view.Columns).Include(view => view.Parameters).ToListAsync(cancellationToken).ConfigureAwait(false);
            var perspectives = await dbContext.ViewPerspectives.AsNoTracking().Include(perspective => perspective.Columns).ToListAsync(cancellationToken).ConfigureAwait(false);
            var parameterValues = await dbContext.ViewParameterValues.AsNoTracking().ToListAsync(cancellationToken).ConfigureAwait(false);
            var people = new List<WorkspaceSnapshotPerson>();
            // The other Get methods are called once per person, one after another, for every
            // person ID in the file.
            foreach (var personId in await dbContext.People.Select(person => person.Id).ToListAsync(cancellationToken).ConfigureAwait(false))
                people.Add(new WorkspaceSnapshotPerson
                {
                    Id = personId,
                    WorkSchedule = await GetWorkScheduleAsync(personId).ConfigureAwait(false),
                    SwitchViewId = await GetPersonSwitchViewAsync(personId).ConfigureAwait(false),
                    StatusAlerting = await GetPersonStatusAlertingAsync(personId).ConfigureAwait(false),
                    ViewAlerting = await GetPersonViewAlertingAsync(personId).ConfigureAwait(false),
                    TimingFormulas = await GetPersonTimingFormulasAsync(personId).ConfigureAwait(false),
                    DashboardTiles = await GetPersonDashboardAsync(personId).ConfigureAwait(false) ?? []
                });
            // Perspectives attach to their view by ViewId, and column IDs follow each perspective
            // column's Order. Parameter values are keyed by parameter, so two values for one
            // parameter in a perspective would throw. A null dashboard becomes an empty list, and
            // when no default work schedule is stored, WorkSchedule.Default is used.
            return new WorkspaceSnapshot
            {
                ChangeSets = changeSets,
                Views = [.. views.Select(view => new WorkspaceSnapshotView
                {
                    Id = view.Id,
                    Domain = view.ViewDomain,
                    IsSystem = view.IsSystem,
                    Name = view.Name,
                    Predicate = view.Predicate,
                    Visibility = view.Visibility,
                    IsAlertingByDefault = view.IsAlertingByDefault,
                    Columns = [.. view.Columns.Select(column => new ViewColumnDefinition(column.Id, column.Name, column.Display))],
                    Parameters = [.. view.Parameters.Select(parameter => new ViewParameterDefinition(parameter.Id, parameter.Name, parameter.DataType, parameter.TraitId))],
                    Perspectives = [.. perspectives.Where(perspective => perspective.ViewId == view.Id).Select(perspective => new WorkspaceSnapshotViewPerspective
                    {
                        Id = perspective.Id,
                        PersonId = perspective.PersonId,
                        OrderingFormula = perspective.OrderingFormula,
                        OrderingDescending = perspective.OrderingDescending,
                        OrderedColumnIds = [.. perspective.Columns.OrderBy(column => column.Order).Select(column => column.ColumnId)],
                        Chart = perspective.Chart,
                        ParameterValues = parameterValues.Where(value => value.PerspectiveId == perspective.Id).ToDictionary(value => value.ParameterId, value => value.Value)
                    })]
                })],
                Actions = await GetActionsAsync().ToListAsync(cancellationToken).ConfigureAwait(false),
                ActionPatterns = await GetActionPatternsAsync().ToListAsync(cancellationToken).ConfigureAwait(false),
                Statuses = await GetStatusesAsync().ToListAsync(cancellationToken).ConfigureAwait(false),
                TimingFormulas = await GetTimingFormulasAsync().Select(timingFormula => new TimingFormulaDefinition(timingFormula.Id, timingFormula.Kind, timingFormula.Name, timingFormula.Formula)).ToListAsync(cancellationToken).ConfigureAwait(false),
                FormulaPatterns = await GetFormulaPatternsAsync().ToListAsync(cancellationToken).ConfigureAwait(false),
                Metadata = await dbContext.WorkspaceMetadata.ToDictionaryAsync(metadatum => metadatum.Key, metadatum => metadatum.Value, cancellationToken).ConfigureAwait(false),
                People = people,
                PresetLineage = await GetPresetLineageAsync().ConfigureAwait(false),
                DefaultWorkSchedule = await GetWorkScheduleAsync(null).ConfigureAwait(false) ?? WorkSchedule.Default
            };
        }
    }
}
