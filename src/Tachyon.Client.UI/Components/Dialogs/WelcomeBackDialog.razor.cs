/*
 * Shows how long the user was away by counting a clock up to the gap, lets them pick one of four
 * answers by click or by keys relayed from JavaScript, and sends the chosen answer to the client
 * session as an away resolution. Initialization sets the keep-timing default, and the first render
 * sets up key tracking, loads the subject catalog for the picker and starts the count-up. Keyboard
 * calls and the UI share the same choice and subject fields, which gate commit and the preview
 * sentence. Disposal releases the JavaScript reference and the catalog.
 */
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
        const string assignColor = "#64b5f6";
        /// <summary>
        /// The search asks the catalog for one more subject than this.
        /// </summary>
        const int pickerLimit = 50;
        const string timedFallbackColor = "#81c784";

        /// <summary>
        /// How long the count-up animation runs before the clock settles on the real length.
        /// </summary>
        static readonly TimeSpan clockCountUp = TimeSpan.FromSeconds(2.5);
        static readonly IEntityScope personScope = new BuiltInEntityScope(BuiltInType.Person);
        static readonly IEntityScope workItemScope = new BuiltInEntityScope(BuiltInType.WorkItem);

        /// <summary>
        /// Null until the user picks. While null, commit is blocked and moving with the arrow keys
        /// does nothing.
        /// </summary>
        Choice? choice;
        TimeframeSubject? chosenSubject;
        bool isClockCounting;
        bool isCommitting;
        bool isCreatingWorkItem;
        /// <summary>
        /// Created on first render, handed to JavaScript, and released in Dispose.
        /// </summary>
        DotNetObjectReference<WelcomeBackDialog>? keysReference;
        /// <summary>
        /// True when a time slice was timing at initialization, otherwise null. The resolution
        /// treats null as true.
        /// </summary>
        bool? keepTiming;
        /// <summary>
        /// Set on first render. Until then, commit falls back to the Editor parameter.
        /// </summary>
        ITimeframeEditor? openedEditor;
        MudBlazor.MudAutocomplete<TimeframeSubject> picker = default!;
        /// <summary>
        /// Grows from zero to the away length during the count-up.
        /// </summary>
        TimeSpan? shownLength;
        TimeframeSubjectCatalog? subjects;
        IClientSession? subscribedClientSession;
        ElementReference welcomeBackElement;

        /// <summary>
        /// Assign can commit only with a chosen subject; keep, discard and complicated always can.
        /// </summary>
        bool CanCommit => choice is Choice.Discard or Choice.Keep or Choice.Complicated
            || (choice == Choice.Assign && chosenSubject is not null);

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
            // Numbers are 1-based, so key 1 picks Keep and key 4 picks Complicated. A 5 maps to 4,
            // which is not defined, and is ignored.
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
                // For a 10-minute gap at 1.25 s elapsed, the fraction is 0.5, so the clock shows 5
                // minutes.
                shownLength = length * (watch.Elapsed.TotalMilliseconds / clockCountUp.TotalMilliseconds);
                await InvokeAsync(StateHasChanged);
                // About 16 ms per frame, or roughly 60 updates a second.
                await Task.Delay(16);
            }
            // The loop stops on a fraction just under 1, so the exact length is set here.
            shownLength = length;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Closes with no result and never calls ResolveAwayAsync.
        /// </summary>
        [JSInvokable]
        public Task DecideLaterAsync() => InvokeAsync(() => MudDialog?.Close());

        async Task HandleNewWorkItemOnClickAsync()
        {
            var ids = await DialogService.ShowCreateEntityDialogAsync(BlazorFramework, ClientSession, workItemScope);
            // A null or empty result, such as a cancelled creation, changes nothing. With several
            // ids, the last one becomes the subject.
            if (ids is { Count: > 0 })
            {
                isCreatingWorkItem = true;
                await InvokeAsync(StateHasChanged);
                try
                {
                    await HandlePickerValueChangedAsync(new TimeframeSubject { Id = ids[^1] });
                }
                finally
                {
                    // Reset in finally so the flag clears even if applying the subject throws.
                    isCreatingWorkItem = false;
                }
            }
        }

        async Task HandleOkOnClickAsync()
        {
            // Needed because CommitAsync can reach this from JavaScript even while the OK button
            // is disabled.
            if (!CanCommit)
                return;
            isCommitting = true;
            try
            {
                var editor = openedEditor ?? Editor;
                // A complicated away is first told in the timeframe editor, whose time is then kept.
                if (choice == Choice.Complicated && (await DialogService.ShowResolveAwayTimeframeDialogAsync(BlazorFramework, ClientSession, editor)).Count == 0 && !editor.IsCommitted)
                    return;
                // Complicated falls to the default arm and becomes Keep. Keep and Discard have no
                // subject, so SubjectId is Guid.Empty.
                var resolution = new AwayResolution { Outcome = choice switch { Choice.Discard => AwayOutcome.Discard, Choice.Assign => AwayOutcome.Assign, _ => AwayOutcome.Keep }, KeepTiming = keepTiming ?? true, SubjectScope = chosenSubject?.Scope, SubjectId = chosenSubject?.Id ?? Guid.Empty };
                // Copied into a local so the thread-pool lambda reads the session from the local
                // rather than the component property.
                var clientSession = ClientSession;
                await Task.Run(() => clientSession.ResolveAwayAsync(resolution, null).AsTask());
                // Reached only after the resolution completes. If it throws, the dialog stays open
                // and finally still clears isCommitting.
                MudDialog?.Close(DialogResult.Ok(true));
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
                // Wraps around the four choices. Keep (0) with step −1 gives (0 − 1 + 4) % 4 = 3,
                // Complicated. Complicated with step +1 gives 8 % 4 = 0, Keep.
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
                // The JavaScript side gets this reference, and its calls come back through the
                // JSInvokable methods.
                await JSRuntime.InvokeVoidAsync("tachyon.welcomeBackDialog.trackKeys", keysReference);
                openedEditor = Editor;
                // Until this completes, subjects is null and picker searches return nothing.
                subjects = await TimeframeSubjectCatalog.CreateAsync(Editor);
                // The away lasts from leaving until returning (or now, while not yet back).
                var length = Editor.Range.Length;
                // Stays true only while the count-up runs.
                isClockCounting = true;
                await CountClockUpAsync(length);
                isClockCounting = false;
            }
        }

        /// <inheritdoc/>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            subscribedClientSession = ClientSession;
            keepTiming = ClientSession.TimingTimeSliceId is not null ? true : null;
        }

        /// <summary>
        /// The catalog search is synchronous, so its result is wrapped in a completed task.
        /// </summary>
        Task<IEnumerable<TimeframeSubject>> SearchSubjectsAsync(string? text, CancellationToken cancellationToken) => Task.FromResult<IEnumerable<TimeframeSubject>>(subjects?.Search(text, pickerLimit + 1) ?? []);

        /// <summary>
        /// The sentence that tells what the chosen answer does with the time away.
        /// </summary>
        string PreviewSentence => choice switch
        {
            Choice.Keep => "The time away stays as it was timed.",
            Choice.Discard => "The time away is not counted.",
            Choice.Assign => chosenSubject is null ? "Choose what you worked on." : $"The time away goes to {subjects?.Label(chosenSubject)}.",
            Choice.Complicated => "You tell what you did, bit by bit, in the timeframe editor.",
            _ => "What should happen to the time you were away?"
        };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                keysReference?.Dispose();
                // Releases the catalog created on first render, if there is one.
                subjects?.Dispose();
            }
            base.Dispose(disposing);
        }

        sealed record Preview(string Before, string Away, string After, string Sentence);

        /// <summary>
        /// The order matters. The number keys map 1–4 onto these values from 0, and moving between
        /// choices wraps modulo 4.
        /// </summary>
        enum Choice
        {
            Keep,
            Discard,
            Assign,
            Complicated
        }
    }
}
