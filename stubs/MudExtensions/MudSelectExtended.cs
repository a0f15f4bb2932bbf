// Stands in for CodeBeam's MudExtensions MudSelectExtended, which no registry here serves: MudBlazor's own select.
using MudBlazor;

namespace MudExtensions;

/// <summary>A select of <typeparamref name="T"/> values (MudBlazor's <see cref="MudSelect{T}"/>).</summary>
public class MudSelectExtended<T> : MudSelect<T>
{
}
