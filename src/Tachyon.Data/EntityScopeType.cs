namespace Tachyon.Data;

/// <summary>
/// Distinguishes whether a trait value belongs to a built-in entity or to a trait entity.
/// </summary>
public enum EntityScopeType
{
    /// <summary>
    /// BuiltIn is zero and so the default.
    /// </summary>
    BuiltIn,
    Trait,
}
