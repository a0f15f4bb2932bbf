using Epiforge.Extensions.Blazor;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Tachyon.Client.Components.Controls;
using Tachyon.Client.Services;
using Tachyon.Data;
using Tachyon.Services;
using Tachyon.Services.Editors;

namespace Tachyon.Client.Components.Dialogs
{
    /// <summary>
    /// Catches a user back up on an app that has been closed longer than their preset's away timespan and
    /// hands them the away resolution.
    /// </summary>
    public partial class WelcomeBackDialog : ReactiveComponentBase
    {
        /// <summary>
        /// Literal hex colors used by the markup for the assign choice and timed fallback.
        /// </summary>
        const string assignColor = "#64b5f6";
        /// <summary>
        /// Search asks for one more than the limit, which lets the picker tell that more matches
        /// exist.
        /// </summary>
        const int pickerLimit = 50;
        const string timedFallbackColor = "#81c784";

        static readonly TimeSpan clockCountUp = TimeSpan.FromSeconds(2.5);
        static readonly IEntityScope personScope = EntityScope.Types(EntityType.Person);
        static readonly IEntityScope workItemScope = EntityScope.Types(EntityType.Area, EntityType.Commitment, EntityType.Initiative, EntityType.Problem);

        Choice? choice;
        TimeframeSubject? chosenSubject;
        bool isClockCounting;
        bool isCommitting;
        bool isCreatingWorkItem;
        DotNetObjectReference<WelcomeBackDialog>? keysReference;
        bool? keepTiming;
        ITimeframeEditor? openedEditor;
        SelectionLabels personNames = default!;
        MudBlazor.MudAutocomplete<TimeframeSubject> picker = default!;
        TimeSpan? shownLength;
        TimeframeSubjectCatalog? subjects;
        IClientSession? subscribedClientSession;
        ElementReference welcomeBackElement;

        /// <summary>
        /// Assign can commit only with a known work item that has an assignment color; keep and
        /// discard always can.
        /// </summary>
        bool CanCommit => choice == Choice.Discard || choice == Choice.Keep
            || (choice == Choice.Assign && chosenSubject is TimeframeSubject { Trait: TimeframeSubject.WorkItemTrait { Source: TimeframeSubject.WorkItemSource.Known }, AssignmentColorHex: not null });

        /// <summary>
        /// The client session the dialog resolves the gap against.
        /// </summary>
        [Parameter]
        public IClientSession ClientSession { get; set; } = default!;

        /// <summary>
        /// The editor the dialog reads the now-running entry from.
        /// </summary>
        [Parameter]
        public ITimeframeEditor Editor { get; set; } = default!;

        [CascadingParameter]
        IMudDialogInstance? MudDialog { get; set; }

        [Inject]
        IDialogService DialogService { get; set; } = default!;

        [Inject]
        IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        IBlazorFramework BlazorFramework { get; set; } = default!;

        /// <summary>Picks a choice by its number while the dialog has focus.</summary>
        [JSInvokable]
        public Task ChooseByNumberAsync(int number) => InvokeAsync(() =>
        {
            // Keys 1 to 4 map to the zero-based choices, so 1 is Keep and 4 is Complicated; other
            // numbers are ignored.
            if (Enum.IsDefined(typeof(Choice), number - 1))
            {
                choice = (Choice)(number - 1);
                StateHasChanged();
            }
        });

        /// <summary>Commits the dialog as the OK button does.</summary>
        [JSInvokable]
        public Task CommitAsync() => InvokeAsync(HandleOkOnClickAsync);

        /// <summary>Counts the clock up to the measured away length over a few seconds, then settles on it.</summary>
        async Task CountClockUpAsync(TimeSpan length)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < clockCountUp)
            {
                // Linear progress: 1.25 s into the 2.5 s count shows half the away length.
                shownLength = length * (watch.Elapsed.TotalMilliseconds / clockCountUp.TotalMilliseconds);
                await InvokeAsync(StateHasChanged);
                // About 16 ms per frame, roughly sixty updates a second.
                await Task.Delay(16);
            }
            // Settles on the exact length, since the loop stops before reaching the full fraction.
            shownLength = length;
            await InvokeAsync(StateHasChanged);
        }

        [JSInvokable]
        public Task DecideLaterAsync() => InvokeAsync(() => MudDialog?.Close());

        async Task HandleNewWorkItemOnClickAsync()
        {
            var ids = await DialogService.ShowAsync<NewWorkItemDialog>(Editor.Name, new DialogParameters {
                [nameof(NewWorkItemDialog.ClientSession)] = ClientSession
            }, BlazorFramework.DialogOptions(new() { MaxWidth = MaxWidth.Small }).WithWidth(MaxWidth.Small)).GetReturnValueAsync<IReadOnlyList<Guid>>();
            if (ids is { Count: > 0 })
            {
                // Marks the dialog busy while new items hydrate, and resets in finally even if
                // hydration throws.
                isCreatingWorkItem = true;
                await InvokeAsync(StateHasChanged);
                try
                {
                    await ClientSession.HydrateAsync(ids);
                    // With several new items, the last one created becomes the chosen subject.
                    await HandlePickerValueChangedAsync(TimeframeSubject.KnownWorkItem(ids[^1], Editor.Name, Color.Warning));
                }
                finally
                {
                    isCreatingWorkItem = false;
                }
            }
        }

        async Task HandleOkOnClickAsync()
        {
            // Guards key-driven commits, which bypass the disabled OK button.
            if (!CanCommit)
                return;
            isCommitting = true;
            try
            {
                // Prefers the editor opened on first render so the resolution uses the same editor
                // the dialog decided with.
                var editor = openedEditor ?? ClientSession.TimeframeEditor;
                var result = choice switch {
                    Choice.Discard => new WelcomeBackDialogResult(TimeframeSubjectTransformation.Replace(TimeframeSubject.Empty), new PresetSelection(), keepTiming),
                    Choice.Assign when chosenSubject is { Trait: TimeframeSubject.WorkItemTrait { Source: TimeframeSubject.WorkItemSource.Known } trait } =>
                        new WelcomeBackDialogResult(TimeframeSubjectTransformation.Replace(trait.HydratedDropping is TimeframeDropping dropping
                            ? chosenSubject.Value with { Trait = trait with { HydratedDropping = dropping with { Name = Editor.Name } }, Colors = editor.Colors with { SubjectHex = editor.AssignmentColor! } }
                            : chosenSubject.Value with { Colors = editor.Colors with { SubjectHex = editor.AssignmentColor! } }), new PresetSelection(), keepTiming),
                    _ => new WelcomeBackDialogResult(TimeframeSubjectTransformation.Remain, new PresetSelection(), keepTiming)
                };
                var away = editor.AwayTransformation;
                // The away range is re-keyed to this editor's id; no pending away transformation
                // gives none.
                var resolution = new AwayResolution(result.SubjectTransformation, result.Presets, editor.Id.ToString(), away is null ? null : new AwayTransformation(away.From, editor.Id.ToString(), away.To, away.AfterId, away.AfterName), result.KeepTiming);
                var clientSession = ClientSession;
                await Task.Run(() => clientSession.ResolveAwayAsync(resolution, null).AsTask());
                // Closes only after resolution succeeds; if it throws, the dialog stays open.
                MudDialog?.Close(DialogResult.Ok(result));
            }
            finally
            {
                isCommitting = false;
            }
        }

        async Task HandlePickerValueChangedAsync(TimeframeSubject subject)
        {
            chosenSubject = subject;
            await InvokeAsync(StateHasChanged);
        }

        [JSInvokable]
        public Task MoveChoiceAsync(int step) => InvokeAsync(() =>
        {
            if (choice is Choice chosen)
            {
                // Wraps across the four choices: stepping -1 from Keep gives (0 - 1 + 4) % 4 = 3,
                // Complicated. Nothing moves until a choice exists.
                choice = (Choice)(((int)chosen + step + 4) % 4);
                StateHasChanged();
            }
        });

        /// <inheritdoc/>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                keysReference = DotNetObjectReference.Create(this);
                // Keys are tracked through a reference to this component, created once on first
                // render.
                await JSRuntime.InvokeVoidAsync("tachyon.welcomeBackDialog.trackKeys", keysReference);
                ClientSession.ReleaseScope();
                openedEditor = ClientSession.TimeframeEditor;
                _ = openedEditor.AsINotifyPropertyChanged().ListenPropertyChanged(async (sender, e) =>
                {
                    if (e.PropertyName == nameof(ITimeframeEditor.AssignmentColor))
                        await InvokeAsync(StateHasChanged);
                });
                // Assumes the decision always yields an away length; a null result throws here.
                var length = (await openedEditor.DecideAsync(true))!.Value;
#pragma warning disable CS4014
                // Resetting forgiveness is not awaited so the clock can start counting at once;
                // the scope is released on the render thread when it finishes.
                ClientSession.ResetAwayForgivenessAsync(ClientSession.PresetsState.PresetsInEffect).AsTask().ContinueWith(async _ => await InvokeAsync(() => _ = ClientSession.ReleaseScopeAsync()));
#pragma warning restore CS4014
                await CountClockUpAsync(length);
            }
        }

        /// <inheritdoc/>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            personNames = new(ClientSession, personScope, ClientSession.DisplayName.Person.Singular);
            subscribedClientSession = ClientSession;
            isClockCounting = ClientSession.IsClockCounting;
        }

        /// <summary>
        /// Returns no results until the subject catalog is set.
        /// </summary>
        Task<IEnumerable<TimeframeSubject>> SearchSubjectsAsync(string? text, CancellationToken cancellationToken) => Task.FromResult<IEnumerable<TimeframeSubject>>(subjects?.Search(text, pickerLimit + 1) ?? []);

        sealed record Preview(string Before, string Away, string After, string Sentence);

        enum Choice
        {
            Keep,
            Discard,
            Assign,
            Complicated
        }
    }
}
