namespace Tachyon.Services.Folios.Editors;

/// <summary>
/// Whether an edited column or parameter is bound to one the view has, or is to be created when the
/// editor commits.
/// </summary>
public enum BindingKind
{
    Bound,
    CreationRequired
}
