namespace Tachyon.Services.Epiforge;

/// <summary>The outcome of a call to the Epiforge API.</summary>
public enum EpiforgeApiOutcome {
	/// <summary>The request was accepted.</summary>
	Accepted,

	/// <summary>The request did not reach the API, or the API could not be reached.</summary>
	Failed,

	/// <summary>The request was rejected as invalid; see <see cref="EpiforgeApiResult.Errors"/>.</summary>
	Invalid,

	/// <summary>The caller was rate limited; see <see cref="EpiforgeApiResult.RetryAfter"/>.</summary>
	RateLimited,

	/// <summary>The endpoint is disabled, or currently unavailable; see <see cref="EpiforgeApiResult.RetryAfter"/>.</summary>
	Disabled,

	/// <summary>The request timed out before a response arrived.</summary>
	TimedOut,
}

/// <summary>The result of a call to the Epiforge API.</summary>
/// <remarks>
/// Only <see cref="EpiforgeApiOutcome.Accepted"/> means the request was accepted.
/// </remarks>
public sealed record EpiforgeApiResult {
	/// <summary>The outcome of the call.</summary>
	public EpiforgeApiOutcome Outcome { get; init; }

	/// <summary>The request was accepted.</summary>
	public static EpiforgeApiResult Accepted { get; } = new() { Outcome = EpiforgeApiOutcome.Accepted };

	/// <summary>The request was not accepted.</summary>
	public static EpiforgeApiResult NotAccepted { get; } = new() { Outcome = EpiforgeApiOutcome.Failed };

	/// <summary>When <see cref="Outcome"/> is <see cref="EpiforgeApiOutcome.Invalid"/>, per-field error messages, keyed by the
	/// offending field name (with <c>*</c> for request-wide failures).</summary>
	public IReadOnlyDictionary<string, IReadOnlyList<string>> Errors { get; init; } = new Dictionary<string, IReadOnlyList<string>>();

	/// <summary>When <see cref="Outcome"/> is <see cref="EpiforgeApiOutcome.RateLimited"/> or <see cref="EpiforgeApiOutcome.Disabled"/> with a
	/// <c>Retry-After</c> header, the server's suggestion for how long to wait before trying again.</summary>
	public TimeSpan? RetryAfter { get; init; }
}
