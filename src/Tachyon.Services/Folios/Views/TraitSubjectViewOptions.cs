using Tachyon.Data;

namespace Tachyon.Services.Folios.Views;

/// <summary>
/// Represents the options to create a folio view for a <see cref="ITraitSubject"/>
/// </summary>
public class TraitSubjectViewOptions : ViewOptions
{
    /// <summary>
    /// The trait subject
    /// </summary>
    public required ITraitSubject TraitSubject { get; init; }
}
