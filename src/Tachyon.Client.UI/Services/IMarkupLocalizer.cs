using Microsoft.AspNetCore.Components;

namespace Tachyon.Client.Services;

public interface IMarkupLocalizer
{
    MarkupString this[string name] { get; }

    MarkupString this[string name, params object[] arguments] { get; }

    IEnumerable<MarkupString> GetAllStrings(bool includeParentCultures);
}

/// <summary>
/// The markup localizer of the resources named after <typeparamref name="T"/>.
/// </summary>
public interface IMarkupLocalizer<T> : IMarkupLocalizer
{
}
