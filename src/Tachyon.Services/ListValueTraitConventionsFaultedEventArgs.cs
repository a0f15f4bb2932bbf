namespace Tachyon.Services;

using System;

/// <summary>
/// Defines the event data for the <see cref="IListValueTraitConventions.Faulted"/> event.
/// </summary>
public class ListValueTraitConventionsFaultedEventArgs : EventArgs
{

    /// <summary>
    /// Gets the exception that caused the operation to fail.
    /// </summary>
    public required Exception Exception { get; init; }

    /// <summary>
    /// Gets the identifier of the list value trait, when the faulting operation concerned one.
    /// </summary>
    public required Guid? ListValueTraitId { get; init; }

}
