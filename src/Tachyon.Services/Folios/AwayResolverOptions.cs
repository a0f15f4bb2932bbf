namespace Tachyon.Services.Folios;

/// <summary>
///     The options identifying the away a <see cref="FolioAwayResolver"/> works on.
/// </summary>
public class AwayResolverOptions
{
    /// <summary>
    /// Together with Returned, this picks exactly one PersonAway; a null Returned selects the
    /// ongoing away.
    /// </summary>
    readonly Guid personId;
    readonly DateTimeOffset? returned;

    /// <summary>
    ///     The id of the person who is away.
    /// </summary>
    public Guid PersonId { get => personId; init => personId = value; }

    /// <summary>
    ///     When the person returned, or <c>null</c> if the away is ongoing.
    /// </summary>
    public DateTimeOffset? Returned { get => returned; init => returned = value; }
}
