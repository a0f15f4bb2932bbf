using System.IO;
using MudBlazor;
using Tachyon.Client.Services;

namespace Tachyon.Client.Components.Dialogs;

/// <summary>
/// One thing said about a dialog when it is shown: a parameter of the dialog component (its caption, text or close
/// button's text) or one of its options (whether it can be closed, how wide it is).
/// </summary>
public sealed record DialogConfiguration
{
    DialogConfiguration(string? parameterName, object? parameterValue, Func<DialogOptions, DialogOptions>? configureOptions)
    {
        ParameterName = parameterName;
        ParameterValue = parameterValue;
        ConfigureOptions = configureOptions;
    }

    internal string? ParameterName { get; }

    internal object? ParameterValue { get; }

    internal Func<DialogOptions, DialogOptions>? ConfigureOptions { get; }

    public static DialogConfiguration Caption(string caption) => new(nameof(Caption), caption, null);

    public static DialogConfiguration CloseButtonText(string closeButtonText) => new(nameof(CloseButtonText), closeButtonText, null);

    /// <summary>
    /// Whether the person may close the dialog without answering it (its close button, the Escape key, a click beside it).
    /// </summary>
    public static DialogConfiguration Closeable(bool isCloseable) =>
        Options(options => options with { BackdropClick = isCloseable, CloseButton = isCloseable, CloseOnEscapeKey = isCloseable });

    public static DialogConfiguration Options(Func<DialogOptions, DialogOptions> configureOptions) => new(null, null, configureOptions);

    public static DialogConfiguration Text(string text) => new(nameof(Text), text, null);
}

/// <summary>
/// The configuration of a dialog shown over the app's layout.
/// </summary>
public static class BlazorDialog
{
    /// <summary>
    /// The dialog is as wide as a medium layout allows.
    /// </summary>
    public static DialogConfiguration For(IBlazorFramework blazorFramework) =>
        DialogConfiguration.Options(options => options with { FullWidth = true, MaxWidth = MaxWidth.Medium });
}

/// <summary>
/// MudBlazor's dialog parameters, whose <see cref="Add"/> gives them back (so adds chain) and which carry the options
/// that their configurations give; the dialogs' code names this type.
/// </summary>
public sealed class DialogParameters<TDialog> : MudBlazor.DialogParameters<TDialog>, IConfiguredDialogParameters
    where TDialog : IComponent
{
    public DialogOptions? Options { get; private set; }

    public new DialogParameters<TDialog> Add<TParam>(System.Linq.Expressions.Expression<Func<TDialog, TParam>> propertyExpression, TParam value)
    {
        base.Add(propertyExpression, value);
        return this;
    }

    /// <summary>
    /// The parameters the configurations give; <see cref="ConfiguredDialogService"/> shows the dialog with the
    /// options they give.
    /// </summary>
    public static DialogParameters<TDialog> FromConfigurations(params IEnumerable<DialogConfiguration> configurations)
    {
        var parameters = new DialogParameters<TDialog>();
        foreach (var configuration in configurations)
        {
            if (configuration.ParameterName is { } parameterName)
                parameters.Add(parameterName, configuration.ParameterValue);
            if (configuration.ConfigureOptions is { } configureOptions)
                parameters.Options = configureOptions(parameters.Options ?? new());
        }
        return parameters;
    }
}

/// <summary>
/// MudBlazor's dialog service, showing a dialog whose parameters were made from configurations with their options.
/// </summary>
public sealed class ConfiguredDialogService : DialogService, IDialogService
{
    Task<IDialogReference> IDialogService.ShowAsync<TComponent>(string? title, DialogParameters parameters) =>
        parameters is IConfiguredDialogParameters { Options: { } options } ? ShowAsync<TComponent>(title, parameters, options) : ShowAsync<TComponent>(title, parameters);
}

/// <summary>
/// Dialog parameters that carry options.
/// </summary>
interface IConfiguredDialogParameters
{
    DialogOptions? Options { get; }
}

/// <summary>
/// Nothing: the result of a busy dialog whose work returns no value.
/// </summary>
public readonly record struct Unit;

/// <summary>
/// Runs the dialog code that the dialog extensions hand it. Every caller is a component's handler, already on its
/// renderer's dispatcher, so the code runs where it is called.
/// </summary>
static class StaticDispatcher
{
    public static Task DispatchAsync(Func<Task> asyncAction) => asyncAction();

    public static Task<T> DispatchAsync<T>(Func<Task<T>> asyncFunc) => asyncFunc();
}

/// <summary>
/// What the dialogs say for each purpose.
/// </summary>
static class Dialogs
{
    /// <summary>
    /// The caption of the new folio dialog and the text of its button, by what the folio is named for.
    /// </summary>
    public static IReadOnlyDictionary<NewFolioPurpose, (string Caption, string Button)> Purposes { get; } = new Dictionary<NewFolioPurpose, (string Caption, string Button)>
    {
        [NewFolioPurpose.Creating] = ("New Workspace", "Create"),
        [NewFolioPurpose.Importing] = ("Import into a New Workspace", "Import"),
        [NewFolioPurpose.SavingCopy] = ("Save a Copy of the Workspace", "Save")
    };
}
