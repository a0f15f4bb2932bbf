using Tachyon.Data;

namespace Tachyon.Services;

/// <summary>
/// What the Server decides to do about a person's away and return.
/// </summary>
public sealed record AwayResolution
{
    /// <summary>
    /// Unset properties keep defaults: zero-valued Outcome, false KeepTiming, null SubjectScope.
    /// </summary>
    public AwayOutcome Outcome { get; init; }

    public bool KeepTiming { get; init; }

    public IEntityScope? SubjectScope { get; init; }

    public Guid SubjectId { get; init; }
}
