/*
 * Lets the user pick detected gaps and fill them. Parameter setup watches the detector and its gap
 * collection, so the list re-renders when either changes. Checkbox toggles add or remove gaps from
 * a selection set. The fill handler, under an async lock, intersects that set with the detector's
 * current gaps, opens the fill gaps dialog, and clears the filled gaps from the selection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Epiforge.Extensions.Blazor;
using Nito.AsyncEx;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>Dialog for reviewing gaps detected between user activities and offering to fill them with activities.</summary>
public partial class GapDetectorDialog : ReactiveComponentBase
{
    private static readonly TimeSpan breakLength;
    private static readonly TimeSpan endOfDay;
    private bool isFilling;
    private bool isShowingSettings;

    /// <summary>
    /// Serializes fill runs so repeated clicks cannot open overlapping fill dialogs.
    /// </summary>
    private readonly AsyncLock saveLock = new();
    private readonly HashSet<DetectedGap> selectedGaps = [];

    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;

    [Parameter]
    public IClientSession ClientSession { get; set; } = default!;

    [Parameter]
    public IGapDetector Detector { get; set; } = default!;

    private ReadOnlyObservableCollection<DetectedGap>? watchedGaps;

    /// <summary>
    /// The list renders again as gaps are found or filled.
    /// </summary>
    protected override void OnParametersSet()
    {
        Watch(Detector, out _);
        Watch(Detector?.Gaps, out watchedGaps);
    }

    private void Toggle(DetectedGap gap, bool isSelected)
    {
        if (isSelected)
            selectedGaps.Add(gap);
        else
            selectedGaps.Remove(gap);
    }

    /// <summary>
    /// Fills the selected gaps (those still open) through the fill gaps dialog.
    /// </summary>
    private async Task HandleFillOnClickAsync()
    {
        using (await saveLock.LockAsync())
        {
            isFilling = true;
            try
            {
                // Keeps the detector's ordering and drops selected gaps that have since left the
                // detector.
                var gaps = Detector.Gaps.Where(selectedGaps.Contains).ToList();
                // With three gaps selected and two still open, the dialog gets those two; if it
                // returns a non-empty result, only those two leave the selection.
                if (gaps.Count > 0 && (await DialogService.ShowFillGapsDialogAsync(BlazorFramework, ClientSession, Detector, gaps)).Count > 0)
                    selectedGaps.ExceptWith(gaps);
            }
            finally
            {
                // Cleared even if the dialog throws.
                isFilling = false;
            }
        }
    }

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private IBlazorFramework BlazorFramework { get; set; } = default!;
}
