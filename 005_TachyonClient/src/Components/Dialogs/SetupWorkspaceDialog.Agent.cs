// The AI setup offer of SetupWorkspaceDialog, not yet in the build (see README): it comes with the agent setup
// conversation.
namespace Tachyon.Client.Components.Dialogs;

public partial class SetupWorkspaceDialog
{
    async Task HandleBuildOnThisWithAiOnClickAsync()
    {
        var isProceedingContinue = await DialogService.ShowMessageBox("Have an AI set this workspace up? (preview)",
            markupMessage: new MarkupString(MarkdownHelpers.ConvertToHtml($"""
                This opens **Grindstone Copilot**, your local Grindstone server's assistant — a preview feature, and straightforward to turn off in Settings (under the Copilot category) if you'd rather not use it. Copilot builds a preset specifically for this workspace, following what you describe and guided by the UI's {UIKitHintsExtension.GenerativeUIKitHintName} skill.
                
                > This **isn't a chat you ask questions of** — it **builds a preset and hands it back here for you to review before creating the workspace**.
                
                Requires that Grindstone's [AI Services](/Settings) are set up, sign‑in, and internet access while it's working; Copilot can use web search if you enable it for it.
                """)),
            "Build it", cancelText: "Keep it simple");
        // ShowMessageBox yields null when dismissed, so only an explicit "Build it" proceeds.
        if (isProceedingContinue == true)
            GoToCopilot();
    }
}
