/*
 * Hosts a chart over a view perspective's live result and draws it through the JavaScript
 * functions tachyonCharts.render and tachyonCharts.destroy, keyed by an id unique to this
 * instance. Parameter changes pass through SetParametersAsync, which drops unchanged sets, then
 * OnParametersSetAsync, which reopens when the definition, session or perspective reference
 * differs from what was last opened. OpenAsync, under a lock, detaches the old chart and opens a
 * new one through the client session. Each change notification from the chart only marks a render
 * as pending; OnAfterRenderAsync then calls RenderChartAsync, which turns the chart's data into a
 * ChartDomain. isAttached records whether the JavaScript side holds a chart for chartId, so
 * destroy is sent only after something was drawn.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Epiforge.Extensions.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Nito.AsyncEx;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Views;

namespace Tachyon.Client.Components.Controls;

/// <summary>A view's chart over its live result, which re-renders as the result settles.</summary>
public partial class ChartSurface : ReactiveComponentBase {
  bool areParametersSet;
  IChart? chart;
  ElementReference chartElement;
  public IChart? Chart => chart;
  /// <summary>
  /// Each parameter setter marks HasChangedSinceLastSet only when the assigned value differs, so
  /// reassigning the same value leaves the flag as it was.
  /// </summary>
  [Parameter] public IClientSession ClientSession {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }
  /// <summary>
  /// The "N" format gives 32 hex digits without hyphens, so each surface on a page addresses its
  /// own chart on the JavaScript side.
  /// </summary>
  readonly string chartId = $"chart-{Guid.NewGuid():N}";
  /// <summary>
  /// Serializes OpenAsync so overlapping parameter changes cannot interleave one chart's teardown
  /// with another's opening.
  /// </summary>
  readonly AsyncLock chartLock = new();
  /// <summary>
  /// The definition most recently asked for, set before opening begins; openedDefinition and its
  /// siblings record what OpenAsync actually opened.
  /// </summary>
  ChartDefinition? displayedDefinition;
  [Parameter] public ChartDefinition Definition {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }
  [Parameter] public EventCallback<ChartDefinition> DefinitionShown { get; set; }
  [Parameter] public EventCallback<int> ExcludedCountChanged { get; set; }
  int excludedCount;
  ChartInvalidity? invalidity;
  bool isAttached;
  bool isEmpty;
  bool isRenderPending;
  [Inject] IJSRuntime JSRuntime { get; set; } = null!;
  IClientSession? openedClientSession;
  ChartDefinition? openedDefinition;
  IViewPerspective? openedPerspective;

  [Parameter] public IViewPerspective Perspective {
    get => field;
    set {
      if (field != value) HasChangedSinceLastSet = true;
      field = value;
    }
  }

  [Inject] IDialogService DialogService { get; set; } = null!;

  /// <summary>
  /// Unsubscribes before disposing so no late notification schedules a render of a disposed chart.
  /// A JSException still clears isAttached, while a lost circuit returns early and leaves it set.
  /// </summary>
  async Task DetachAsync() {
    if (chart is IChart staleChart) {
      staleChart.PropertyChanged -= HandleChartDataChanged;
      staleChart.Dispose();
      chart = null;
    }
    if (isAttached) {
      try {
        await JSRuntime.InvokeVoidAsync("tachyonCharts.destroy", chartId);
      } catch (JSException) {
      } catch (InvalidOperationException) {
        return; // the circuit is gone
      }
      isAttached = false;
    }
  }

  /// <summary>
  /// Only flags the render and requests a re-render through InvokeAsync; the drawing itself waits
  /// for OnAfterRenderAsync, when chartElement refers to the rendered element.
  /// </summary>
  async void HandleChartDataChanged(object? sender, PropertyChangedEventArgs e) {
    isRenderPending = true;
    await InvokeAsync(StateHasChanged);
  }

  protected override async Task OnAfterRenderAsync(bool firstRender) {
    await base.OnAfterRenderAsync(firstRender);
    if (isRenderPending) {
      // Cleared before awaiting, so a notification that arrives during the draw sets it again and
      // causes another pass.
      isRenderPending = false;
      await RenderChartAsync();
    }
  }

  protected override async Task OnParametersSetAsync() {
    await base.OnParametersSetAsync();
    var definition = Definition;
    if (!ReferenceEquals(definition, displayedDefinition) || !ReferenceEquals(ClientSession, openedClientSession) || !ReferenceEquals(Perspective, openedPerspective)) {
      // Recorded before opening so an OpenAsync that is still in progress can tell it has been
      // superseded.
      displayedDefinition = definition;
      await OpenAsync(definition);
    }
  }

  async Task OpenAsync(ChartDefinition definition) {
    using (await chartLock.LockAsync()) {
      // Parameters are read once, inside the lock, so the chart opened and the opened* fields
      // describe the same snapshot.
      var clientSession = ClientSession;
      var perspective = Perspective;
      await DetachAsync();
      // For example, definition A is opening and B arrives while A's teardown awaits: A's call
      // sees B here and returns, and B's call, waiting on the lock, opens B.
      if (!ReferenceEquals(definition, displayedDefinition)) return; // the definition changed again while this chart was tearing down
      openedDefinition = definition;
      openedClientSession = clientSession;
      openedPerspective = perspective;
      var createdChart = default(IChart);
      try {
        // These callbacks can fire before OpenChartAsync returns, so they write straight into
        // fields rather than waiting for chart to be set.
        createdChart = await clientSession.OpenChartAsync(perspective, definition);
        createdChart.PropertyChanged += HandleChartDataChanged;
        chart = createdChart;
        // Set so the next render draws the first frame even if the chart never raises a change
        // notification.
        isRenderPending = true;
        await InvokeAsync(StateHasChanged);
        await DefinitionShown.InvokeAsync(definition);
      } catch (Exception) {
        if (createdChart is not null) createdChart.PropertyChanged -= HandleChartDataChanged;
        chart = null;
        isEmpty = false;
        excludedCount = 0;
        invalidity = null;
        isAttached = false;
        throw;
      }
    }
  }

  async Task RenderChartAsync() {
    var chartElement = this.chartElement;
    if (chart is not IChart renderedChart) {
      if (isAttached) {
        try {
          await JSRuntime.InvokeVoidAsync("tachyonCharts.destroy", chartId);
        } catch (JSException) {
        } catch (InvalidOperationException) {
          return; // the circuit is gone
        }
        isAttached = false;
      }
      return;
    }
    var data = renderedChart.Data;
    // ChartInvalidity.None is kept as null, so only a real invalidity is stored.
    invalidity = data.Invalidity is ChartInvalidity.None ? null : data.Invalidity;
    var previousExcludedCount = this.excludedCount;
    this.excludedCount = data.ExcludedCount;
    // The callback is not awaited and fires only when the count changes between renders.
    if (excludedCount != previousExcludedCount) this.ExcludedCountChanged.InvokeAsync(excludedCount).Forget();
    // With series groups, each becomes a series whose index selects its column in every cell row;
    // with only categories, one series named after the measure reads column 0; with neither, there
    // is nothing to draw. Three groups give indices 0, 1 and 2.
    var series = data.Series.Count > 0 ? data.Series.Select((group, index) => (Name: group.Value.ToText(), Index: index)).ToArray() : data.Categories.Count > 0 ? [(Name: renderedChart.Definition.Measure.ToString(), Index: 0)] : [];
    isEmpty = series.Length == 0;
    try {
      if (series.Length == 0) {
        if (isAttached) {
          await JSRuntime.InvokeVoidAsync("tachyonCharts.destroy", chartId);
          isAttached = false;
        }
      } else {
        // Labels follow category order, and each series takes column Index from every cell row in
        // that same order, so values line up with labels.
        var domain = new ChartDomain(data.Categories.Select(x => x.Value.ToText()), series.Select(series => new ChartSeriesDomain(
          series.Name,
          data.Cells.Select(cells => ValueAsDouble(cells[series.Index])))));
        await JSRuntime.InvokeVoidAsync("tachyonCharts.render", chartId, chartElement, domain, renderedChart.Definition.Kind.ToString(), renderedChart.Definition.IsStacked);
        isAttached = true;
      }
    } catch (JSException) {
    } catch (InvalidOperationException) {
      return; // the circuit is gone
    }
    // isRenderPending is already false here, so this re-render shows the new state without drawing
    // again.
    StateHasChanged();
  }

  /// <summary>
  /// Old values are snapshotted, the new ones applied, and after the first set the base lifecycle
  /// is skipped when nothing changed: Definition by Equals, session and perspective by reference.
  /// </summary>
  public override Task SetParametersAsync(ParameterView parameters) {
    var clientSession = ClientSession;
    var definition = Definition;
    var perspective = Perspective;
    parameters.SetParameterProperties(this);
    if (areParametersSet && ReferenceEquals(ClientSession, clientSession) && Equals(Definition, definition) && ReferenceEquals(Perspective, perspective))
      return Task.CompletedTask;
    areParametersSet = true;
    return base.SetParametersAsync(parameters);
  }

  protected override void Dispose(bool disposing) {
    // Dispose is synchronous, so teardown runs without being awaited.
    if (disposing) DetachAsync().Forget();
    base.Dispose(disposing);
  }

  /// <summary>A cell as the number plotted: a duration in hours, a missing value as null.</summary>
  static double? ValueAsDouble(IViewEntryValue value) => value.AsObject switch {
    TimeSpan timeSpan => timeSpan.TotalHours,
    IConvertible convertible and not string and not DateTime and not bool => convertible.ToDouble(System.Globalization.CultureInfo.InvariantCulture),
    _ => null
  };
}

/// <summary>What tachyonCharts.render draws: the category labels along one axis, and each series' values over them.</summary>
public sealed record ChartDomain(IEnumerable<string> Labels, IEnumerable<ChartSeriesDomain> Series);

/// <summary>One series of a <see cref="ChartDomain"/>.</summary>
public sealed record ChartSeriesDomain(string Name, IEnumerable<double?> Values);
