using Tachyon.Services.Formulas;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// Represents the result of the <see cref="ColumnPatternDialog"/>.
/// </summary>
public class ColumnPatternDialogResult
{
    /// <summary>
    /// Null when the dialog closes without a pattern application to use.
    /// </summary>
    IFormulaPatternApplication? application;

    /// <summary>
    /// True when the caller should open the full screen workspace editor instead of just applying.
    /// </summary>
    bool customize;

    /// <summary>
    /// The result of a dialog closed without a pattern application.
    /// </summary>
    public static ColumnPatternDialogResult Canceled => new();

    /// <summary>
    /// Gets or sets the column formula application.
    /// </summary>
    public IFormulaPatternApplication? Application
    {
        get => application;
        set => application = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether to open the full screen workspace editor.
    /// </summary>
    public bool Customize
    {
        get => customize;
        set => customize = value;
    }
}
