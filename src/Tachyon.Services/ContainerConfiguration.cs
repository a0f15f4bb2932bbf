using System.Reflection;
using Autofac;
using Epiforge.Extensions.Expressions.Observable;
using Microsoft.Extensions.Logging;
using Tachyon.Services.Actions;
using Tachyon.Services.Dynamo;
using Tachyon.Services.Editors;
using Tachyon.Services.Epiforge;
using Tachyon.Services.Folios;
using Tachyon.Services.Folios.Actions;
using Tachyon.Services.Folios.Editors;
using Tachyon.Services.Folios.Statuses;
using Tachyon.Services.Folios.Views;
using Tachyon.Services.Formulas;
using Tachyon.Services.Statuses;
using Tachyon.Services.Views;

namespace Tachyon.Services;

/// <summary>
/// Registration of the services with the Autofac container.
/// </summary>
public static class ContainerConfiguration
{
    /// <summary>Registers the app-wide services (single instances shared by every workspace).</summary>
    public static ContainerBuilder RegisterTachyonServices(this ContainerBuilder builder)
    {
        builder.RegisterInstance(TimeProvider.System).As<TimeProvider>();
        builder.Register(_ => new LoggerFactory()).As<ILoggerFactory>().SingleInstance();
        builder.RegisterGeneric(typeof(Logger<>)).As(typeof(ILogger<>)).SingleInstance();
        // Support requests, crash reports and usage pings; the host registers AppDescription, IEpiforgeSettings and
        // EpiforgeOptions (the app data directory, and the API's address where it is not EpiforgeApi.BaseAddress).
        builder.Register(c => new EpiforgeApi(new HttpClient { BaseAddress = c.Resolve<EpiforgeOptions>().BaseAddress ?? EpiforgeApi.BaseAddress }, c.Resolve<AppDescription>().Version, c.Resolve<TimeProvider>())).As<IEpiforgeApi>().SingleInstance();
        builder.Register(c => new CrashRedaction { AppDataDirectory = c.Resolve<EpiforgeOptions>().AppDataDirectory, HomeDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), MachineName = Environment.MachineName, UserName = Environment.UserName }).SingleInstance();
        builder.RegisterType<SupportRequestOutbox>().SingleInstance();
        builder.RegisterType<UsageTracker>().SingleInstance();
        // Observers, the clock, and away detection (which needs the host's IAwaySettings, and takes
        // its IAwayDetector when there is one); a host registering its own ClockOptions replaces these.
        builder.RegisterType<ExpressionObserver>().As<IExpressionObserver>().SingleInstance();
        builder.RegisterType<CollectionObserver>().As<ICollectionObserver>().SingleInstance();
        builder.RegisterInstance(new ClockOptions());
        builder.RegisterType<Clock>().AsSelf().As<IClock>().SingleInstance();
        builder.RegisterType<AwayDetection>().AsSelf().SingleInstance();
        // Formulas: the function catalog and the checker; text and builders are made for each use from
        // their options (resolve Func<FormulaTextOptions, IFormulaText> or Func<FormulaBuilderOptions, IFormulaBuilder>).
        builder.RegisterType<RuntimeFormulaFunctionCatalog>().As<IRuntimeFormulaFunctionCatalog>().SingleInstance();
        builder.RegisterType<FormulaChecker>().AsSelf().As<IFormulaChecker>().SingleInstance();
        builder.RegisterType<FormulaText>().As<IFormulaText>().InstancePerDependency();
        builder.RegisterType<FormulaBuilder>().As<IFormulaBuilder>().InstancePerDependency();
        // The built-in and workspace formula and action patterns.
        builder.RegisterType<FormulaPatterns>().As<IFormulaPatterns>().SingleInstance();
        builder.RegisterType<ActionPatterns>().As<IActionPatterns>().SingleInstance();
        return builder;
    }

    /// <summary>The constructors of a type that take what only the program's own parts can give (internal ones included).</summary>
    static ConstructorInfo[] AllInstanceConstructors(Type type) => type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>Registers the services of one open workspace; apply it to the workspace's child lifetime scope.</summary>
    public static ContainerBuilder RegisterWorkspace(this ContainerBuilder builder)
    {
        // The entity graph, and the entities it makes from their init args.
        builder.RegisterType<DynamoCore>().As(typeof(IDynamoCore), typeof(IDynamoTransactor), typeof(IDynamoEntityLookup), typeof(IDynamoQueryable)).InstancePerLifetimeScope();
        builder.RegisterType<DynamoAssignment>().As<IDynamoAssignment>().InstancePerDependency();
        builder.RegisterType<DynamoListValue>().As<IDynamoListValue>().InstancePerDependency();
        builder.RegisterType<DynamoPerson>().As<IDynamoPerson>().InstancePerDependency();
        builder.RegisterType<DynamoTimeSlice>().As<IDynamoTimeSlice>().InstancePerDependency();
        builder.RegisterType<DynamoTrait>().As<IDynamoTrait>().InstancePerDependency();
        builder.RegisterType<DynamoTraitValue>().As<IDynamoTraitValue>().InstancePerDependency();
        builder.RegisterType<DynamoWorkItem>().As<IDynamoWorkItem>().InstancePerDependency();
        // Within a workspace the clock moves with the time slices being timed.
        builder.Register(context => new DynamoCoreClock(context.Resolve<Clock>(), context.Resolve<IDynamoCore>())).As<IClock>().InstancePerLifetimeScope();
        // Formulas evaluated live against the workspace's graph.
        builder.RegisterType<RuntimeFormulaTranscoder>().As<IRuntimeFormulaTranscoder>().InstancePerLifetimeScope();
        // Timing formulas (label and readout), evaluated live for what a person times.
        builder.RegisterType<FolioTimingFormulaManager>().As<ITimingFormulaManager>().InstancePerLifetimeScope();
        // Actions, prepared on rows and invoked through one engine transaction.
        builder.RegisterType<FolioActionManager>().As<IActionManager>().InstancePerLifetimeScope();
        // Statuses, evaluated live for each person, and the alerts a session raises when a status or view turns alerting
        // (made for each session, with its hold, its raise and its context).
        builder.RegisterType<FolioStatusManager>().As<IStatusManager>().InstancePerLifetimeScope();
        builder.RegisterType<FolioClientSessionAlerts>().InstancePerDependency();
        // Editors, made for each use from their options (resolve Func<EntityEditorOptions, IEntityEditor>, ...).
        builder.RegisterType<FolioEntityEditor>().As<IEntityEditor>().InstancePerDependency();
        builder.RegisterType<FolioEntityEditorField>().AsSelf().As<IEntityEditorField>().InstancePerDependency();
        builder.RegisterType<FolioSubjectChoices>().InstancePerDependency();
        builder.RegisterType<FolioGapDetector>().As<IGapDetector>().InstancePerDependency();
        builder.RegisterType<FolioMergeEditor>().As<IMergeEditor>().InstancePerDependency();
        builder.RegisterType<FolioTimeframeEditor>().AsSelf().As<ITimeframeEditor>().FindConstructorsWith(AllInstanceConstructors).InstancePerDependency();
        builder.RegisterType<FolioTimeframeEditorTimeSlice>().InstancePerDependency().ExternallyOwned();
        builder.RegisterType<FolioAwayResolver>().InstancePerDependency();
        builder.RegisterType<FolioStatusesEditor>().As<IStatusesEditor>().InstancePerDependency();
        builder.RegisterType<FolioActionsEditor>().As<IActionsEditor>().InstancePerDependency();
        builder.RegisterType<FolioTimingFormulasEditor>().As<ITimingFormulasEditor>().InstancePerDependency();
        builder.RegisterType<FolioViewEditor>().As<IViewEditor>().InstancePerDependency();
        builder.RegisterType<FolioGapFiller>().As<IGapFiller>().FindConstructorsWith(AllInstanceConstructors).InstancePerDependency();
        // The workspace's client session, its alerts, and its list value trait conventions (made from their options).
        builder.RegisterType<FolioClientSession>().As<IClientSession>().InstancePerLifetimeScope();
        builder.RegisterType<FolioListValueTraitConventions>().As<IListValueTraitConventions>().InstancePerDependency();
        // Views: the manager (which also finds active assignments) reads the workspace's views when it opens;
        // the views, their columns, pagers and charts are made for each use (a chart in a child scope that
        // holds its definition), and their makers dispose them.
        builder.Register(context => new FolioViewManager(context.Resolve<ILifetimeScope>(), context.Resolve<Tachyon.Data.IDataStore>(), context.Resolve<IDynamoCore>(), context.Resolve<IFormulaChecker>(), context.Resolve<IExpressionObserver>(), context.Resolve<IRuntimeFormulaTranscoder>())).As<IViewManager>().As<IActiveAssignments>().InstancePerLifetimeScope();
        builder.RegisterType<FolioView>().ExternallyOwned().InstancePerDependency();
        builder.RegisterType<FolioViewColumn>().ExternallyOwned().InstancePerDependency();
        builder.RegisterType<FolioViewPerspectivePager>().ExternallyOwned().InstancePerDependency();
        builder.RegisterType<FolioChart>().ExternallyOwned().InstancePerDependency();
        builder.Register<Func<Tachyon.Data.ChartDefinition, ILifetimeScope>>(context =>
        {
            var scope = context.Resolve<ILifetimeScope>();
            return definition => scope.BeginLifetimeScope(chart => chart.RegisterInstance(definition));
        });
        return builder;
    }
}
