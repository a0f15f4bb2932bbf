using Microsoft.AspNetCore.Components;
using MudBlazor;
using Tachyon.Client.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
///     Files a support request or an error report. An error report carries the saved crash's diagnostics. Either one is sent through the support
///     request outbox.
/// </summary>
public partial class SupportRequestDialog : ComponentBase
{
    static readonly System.Text.Json.JsonSerializerOptions previewOptions = new(System.Text.Json.JsonSerializerDefaults.Web) { WriteIndented = true };

    string? requestId;
    IReadOnlyDictionary<string, IReadOnlyList<string>>? serverErrors;
    SupportRequest? serverErrorsRequest;

    /// <summary>The crash an error report is built from.</summary>
    [Parameter] public PendingCrashReport? CrashReport { get; set; }

    string Diagnostics { get; set; }
    string Email { get; set; }

    /// <summary>What is being filed.</summary>
    [Parameter] public SupportRequestKind Kind { get; set; }

    string Message { get; set; }
    [CascadingParameter] MudBlazor.IMudDialogInstance? MudDialog { get; set; }
    string Name { get; set; }

    [Inject] SupportRequestOutbox Outbox { get; set; } = default!;
    [Inject] ISuperSnacks SuperSnacks { get; set; } = default!;
    [Inject] ISettings Settings { get; set; } = default!;
    [Inject] IServiceProvider ServiceProvider { get; set; } = default!;
    [Inject] IDialogService DialogService { get; set; } = default!;
    [Inject] IAppShell AppShell { get; set; } = default!;

    /// <summary>
    /// Sends the accepted request and closes the dialog only after the server responds or when no
    /// request was accepted. Suspension, rate limiting and a missing response leave the dialog
    /// open.
    /// </summary>
    async Task HandleSendOnClickAsync()
    {
        if (acceptedRequest is { } request)
        {
            SuperSnacks.Info("Sending support request");
            var result = await Outbox.SendAsync(request);
            // The outbox limit code gets its own message, and any other suspension code falls back
            // to the general pause message.
            if (result.OutboxSuspended is { } outboxSuspended)
            {
                SuperSnacks.Error(string.Equals(outboxSuspended.Code, SupportApiErrorCodes.OutboxMessageLimitExceeded, StringComparison.Ordinal)
                                      ? "Your date has reached its request limit. Try again after the next date change."
                                      : "Requests are paused for today. Try again after the next date change.");
                return;
            }
            if (result.RateLimited is not null)
            {
                SuperSnacks.Error("You've sent too many requests recently. Try again later.");
                return;
            }
            // The validation errors are stored together with the request they belong to, so they
            // can be matched to the request they came from.
            serverErrors = result.ValidationErrors;
            serverErrorsRequest = request;
            if (result.ServerResponse is null)
                return;
            SuperSnacks.Success("Request sent");
        }

        // The request id is cleared before closing so a reused instance does not keep the last id.
        requestId = null;
        MudDialog?.Close(DialogResult.Ok(true));
    }
}
