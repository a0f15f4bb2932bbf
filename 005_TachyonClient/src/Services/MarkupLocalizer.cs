using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Tachyon.Client.Services;

public class MarkupLocalizer(IStringLocalizer stringLocalizer) : IMarkupLocalizer
{
}

/// <summary>
/// IStringLocalizer&lt;T&gt; is also an IStringLocalizer, so the base accepts it.
/// </summary>
public class MarkupLocalizer<T>(IStringLocalizer<T> stringLocalizer) : MarkupLocalizer(stringLocalizer), IMarkupLocalizer<T>
{

}
