using MudBlazor;
using Microsoft.AspNetCore.Components;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>Dialog to ask a question and get a yes or no response.</summary>
public partial class QuestionDialog : ComponentBase
{
    /// <summary>
    /// The fields carry the defaults that are used when a parameter is not supplied: cancel
    /// allowed, caption "Question", text "Are you sure?".
    /// </summary>
    bool allowCancel = true;

    string caption = "Question";

    string text = "Are you sure?";

    /// <summary>Allow the user to cancel the dialog entirely, <see langword="true"/> by default.</summary>
    [Parameter]
    public bool AllowCancel { get => allowCancel; set => allowCancel = value; }

    /// <summary>Caption heading, shown at the top, by default is "Question"</summary>
    [Parameter]
    public string Caption { get => caption; set => caption = value; }

    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>Set the question text</summary>
    [Parameter]
    public string Text { get => text; set => text = value; }
}
