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

    string Diagnostics { get; set; } = "";
    string Email { get; set; } = "";

    /// <summary>What is being filed.</summary>
    [Parameter] public SupportRequestKind Kind { get; set; }

    string Message { get; set; } = "";
    [CascadingParameter] MudBlazor.IMudDialogInstance? MudDialog { get; set; }
    string Name { get; set; } = "";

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
            Settings.SupportRequestName = Name;
            Settings.SupportRequestEmail = Email;
            SuperSnacks.Info("Sending support request");
            var result = await Outbox.SendAsync(request);
            // A request the server does not permit is not kept, so the person can try again later.
            if (result.Outcome is SupportRequestSendOutcome.Forbidden)
            {
                SuperSnacks.Error("Requests are paused for today. Try again after the next date change.");
                return;
            }
            // The validation errors are stored together with the request they belong to, so they
            // can be matched to the request they came from.
            serverErrors = result.Outcome is SupportRequestSendOutcome.BadRequest ? result.Errors : null;
            serverErrorsRequest = request;
            if (result.Outcome is not SupportRequestSendOutcome.Accepted)
            {
                // A request that could not be sent yet stays in the outbox, which sends it once it can.
                if (result.Outcome is SupportRequestSendOutcome.Failed)
                    SuperSnacks.Info("Your request is kept and will be sent as soon as it can be.");
                return;
            }
            SuperSnacks.Success("Request sent");
        }

        // The request id is cleared before closing so a reused instance does not keep the last id.
        requestId = null;
        MudDialog?.Close(DialogResult.Ok(true));
    }

    [Inject] AppDescription App { get; set; } = default!;

    /// <summary>
    /// The request the fields make, with the id it keeps while the dialog is open; null while the message is empty.
    /// </summary>
    SupportRequest? acceptedRequest => string.IsNullOrWhiteSpace(Message)
        ? null
        : new SupportRequest(Kind)
        {
            RequestId = requestId ??= Guid.NewGuid().ToString(),
            Product = SupportRequest.GrindstoneProduct,
            Name = string.IsNullOrWhiteSpace(Name) ? null : Name.Trim(),
            Email = string.IsNullOrWhiteSpace(Email) ? null : Email.Trim(),
            Message = Message.Trim(),
            App = CrashReport?.App ?? App,
            Diagnostics = string.IsNullOrWhiteSpace(Diagnostics) ? null : Diagnostics,
            CrashSignature = CrashReport?.CrashSignature
        };

    /// <summary>
    /// The server's errors for a field, shown only while the request is the one they were given for.
    /// </summary>
    string? ServerError(string field) =>
        serverErrors is not null && acceptedRequest == serverErrorsRequest && serverErrors.TryGetValue(field, out var errors) ? string.Join(" ", errors) : null;

    /// <summary>
    /// The person's name and email are offered from the last request, and a crash report brings its diagnostics.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        Name = Settings.SupportRequestName;
        Email = Settings.SupportRequestEmail;
        Diagnostics = CrashReport?.Diagnostics ?? "";
    }
}
