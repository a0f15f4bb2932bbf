using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Tachyon.Client.Services;

public class MarkupLocalizer(IStringLocalizer stringLocalizer) : IMarkupLocalizer
{
    /// <summary>
    /// The localized string is markup already (its resources hold HTML), so it is shown as it is.
    /// </summary>
    public MarkupString this[string name] => new(stringLocalizer[name]);

    public MarkupString this[string name, params object[] arguments] => new(stringLocalizer[name, arguments]);

    public IEnumerable<MarkupString> GetAllStrings(bool includeParentCultures) =>
        stringLocalizer.GetAllStrings(includeParentCultures).Select(localizedString => new MarkupString(localizedString));
}

/// <summary>
/// IStringLocalizer&lt;T&gt; is also an IStringLocalizer, so the base accepts it.
/// </summary>
public class MarkupLocalizer<T>(IStringLocalizer<T> stringLocalizer) : MarkupLocalizer(stringLocalizer), IMarkupLocalizer<T>
{

}
