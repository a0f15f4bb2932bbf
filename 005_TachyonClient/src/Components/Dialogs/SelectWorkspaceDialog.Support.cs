// The support request links of SelectWorkspaceDialog, not yet in the build (see README).
namespace Tachyon.Client.Components.Dialogs;

public partial class SelectWorkspaceDialog
{
    async Task HandleSupportRequestOnClickAsync(Tachyon.Services.Epiforge.SupportRequestKind kind)
    {
        // Anything but an explicit yes, including a dismissed box (null), cancels without posting.
        if (await DialogService.ShowMessageBox(
            title: "Are You Sure?",
            message: (MarkupString)"Please take a moment to review the <a href=\"https://vendor.example/legal/privacy\" target=\"_blank\" rel=\"noreferrer\">Vendor Privacy Policy</a> before submitting this support request.",
            yesText: "Submit Support Request",
            cancelText: "Cancel") is not true)
            return;
        // The post is fire-and-forget, so the thank-you message appears even if posting fails; any
        // failure stays inside TryPostAsync.
        _ = Task.Run(() => SupportRequestOutbox.TryPostAsync(kind));
        await DialogService.ShowMessageBox(
            title: "Thank You! Your Request Has Been Received",
            message: (MarkupString)"Thank you for submitting your support request — you should receive a reply within 48 hours. If you would like to share any more information, please email <a href=\"mailto:support@vendor.example\" rel=\"noreferrer\">support@vendor.example</a>.",
            yesText: "Close");
    }
}
