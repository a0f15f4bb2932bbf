namespace Tachyon.Services.Epiforge;

/// <summary>
///   The outcome of one Epiforge API call.
/// </summary>
public enum EpiforgeApiOutcome
{
    /// <summary>
    ///   The request was stored durably, or with this request ID already had been.
    /// </summary>
    Accepted,

    /// <summary>
    ///   Epiforge rejected the request as malformed. Retrying it cannot help.
    /// </summary>
    InvalidRequest,

    /// <summary>
    ///   The request ID belongs to a different request of the same kind.
    /// </summary>
    RequestIdReused,

    /// <summary>
    ///   The client is too old. It must ask the person to upgrade before sending anything again.
    /// </summary>
    Gone,

    /// <summary>
    ///   The request body exceeded the payload limit.
    /// </summary>
    RequestTooLarge,

    /// <summary>
    ///   The request was not of the <c>application/json</c> media type.
    /// </summary>
    UnsupportedMediaType,

    /// <summary>
    ///   Epiforge throttled the request or is temporarily unavailable. The same request may be retried later.
    /// </summary>
    TooManyRequests,

    /// <summary>
    ///   A failure prevented the request from being accepted. The same request may be retried later.
    /// </summary>
    NotAccepted
}
