namespace Tachyon.Services.Views;

using Tachyon.Data;

/// <summary>
/// Represents the kind of view that concerns the associated <see cref="TraitSubject"/>.
/// </summary>
public sealed record TraitSubjectViewKind
{

    /// <summary>
    /// Gets the trait subject referenced by the view.
    /// </summary>
    public ITraitSubject TraitSubject { get; init; }
}
