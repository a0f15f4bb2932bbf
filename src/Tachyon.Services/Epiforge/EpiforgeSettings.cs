namespace Tachyon.Services.Epiforge;

/// <summary>
///   The kind of a support request.
/// </summary>
public enum SupportRequestKind
{
    /// <summary>
    ///   Reports that something Tachyon does is wrong.
    /// </summary>
    Bug,

    /// <summary>
    ///   Suggests a change or addition to Tachyon.
    /// </summary>
    Feature,

    /// <summary>
    ///   Asks a question that is not a bug report, a feature request, or a crash report.
    /// </summary>
    Inquiry,

    /// <summary>
    ///   Reports an unexpected end of the application.
    /// </summary>
    Crash
}

/// <summary>
///   The outcome of one attempt to send a support request to Epiforge.
/// </summary>
public enum SupportRequestSendOutcome
{
    /// <summary>
    ///   Epiforge accepted the request.
    /// </summary>
    Sent,

    /// <summary>
    ///   The request could not be delivered and is queued to be tried again.
    /// </summary>
    Queued,

    /// <summary>
    ///   Epiforge rejected the request as malformed.
    /// </summary>
    Invalid,

    /// <summary>
    ///   This installation is too old and support requests have been retired for it.
    /// </summary>
    Gone,

    /// <summary>
    ///   Epiforge refused the request.
    /// </summary>
    Refused,

    /// <summary>
    ///   Sending the request was given up.
    /// </summary>
    GaveUp
}
