using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace Tachyon.Services.Epiforge;

/// <summary>The Epiforge website's versioned, tightly scoped client API.</summary>
/// <remarks>
/// <para>
/// Every call is independently best-effort: a request that times out or is refused outright returns an outcome the
/// caller can act on. The durable wrappers -- retrying support submission and the daily usage ping -- build on
/// <see cref="PostSupportRequestAsync"/> and <see cref="PostUsagePingAsync"/>.
/// </para>
/// <para>
/// The API speaks JSON over HTTPS at <see cref="BaseAddress"/>, versioned in the path (<c>/api/v1</c>).
/// </para>
/// </remarks>
public sealed class EpiforgeApi : IEpiforgeApi {

	/// <summary>
	/// The trailing slash matters: relative paths such as "support/requests" resolve under /api/v1/
	/// only because of it; without it the last segment would be replaced.
	/// </summary>
	static readonly Uri baseAddress = new("https://vendor.example/api/v1/");
	static readonly TimeSpan requestTimeout = TimeSpan.FromSeconds(15);

	readonly string appVersion;
	readonly HttpClient httpClient;
	readonly TimeProvider timeProvider;

	/// <summary>A client that sends through <paramref name="httpClient"/>, whose base address is <see cref="BaseAddress"/>
	/// or a stand-in for it.</summary>
	/// <param name="httpClient">The HTTP client; relative paths resolve under its base address.</param>
	/// <param name="appVersion">The application's version, sent in the User-Agent header.</param>
	/// <param name="timeProvider">The time provider behind <see cref="RequestTimeout"/>.</param>
	public EpiforgeApi (HttpClient httpClient, string appVersion, TimeProvider timeProvider) {
		this.httpClient = httpClient;
		this.appVersion = appVersion;
		this.timeProvider = timeProvider;
	}

	/// <summary>The Epiforge API's base address.</summary>
	public static Uri BaseAddress => baseAddress;

	/// <summary>The timeout applied to each individual request.</summary>
	public static TimeSpan RequestTimeout => requestTimeout;

	async Task<EpiforgeApiResult> PostAsync (string path, string json, HttpStatusCode acceptedStatus, CancellationToken cancellationToken) {
		try {
			// The timeout source uses the injected time provider, so tests can advance a fake
			// clock to trigger a timeout.
			using var timeoutCancellation = new CancellationTokenSource(delay: RequestTimeout, timeProvider);
			// Linking lets either the caller's token or the per-request timeout cancel the send.
			using var combinedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCancellation.Token);
			using var request = new HttpRequestMessage(HttpMethod.Post, path) {
				Content = new StringContent(json, encoding: null, "application/json"),
				Headers = { UserAgent = { new ProductInfoHeaderValue("EpiforgeTools", appVersion) } },
			};
			// Headers-only completion lets a 429 return before any body is read.
			using var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, combinedCancellation.Token).ConfigureAwait(false);
			// A 429 is checked before the body is read, since only its Retry-After header is used.
			if (response.StatusCode == HttpStatusCode.TooManyRequests)
				return EpiforgeApiResult.NotAccepted with {
					Outcome = EpiforgeApiOutcome.RateLimited,
					RetryAfter = response.Headers.RetryAfter?.Delta,
				};
			// The body is read without the combined token, so a timeout after the headers arrive
			// does not abort the read.
			var body = await response.Content.ReadAsStringAsync(CancellationToken.None).ConfigureAwait(false);
			if (response.StatusCode == acceptedStatus)
				return EpiforgeApiResult.Accepted;
			// Only a 400 body is parsed for field errors; other statuses ignore the body.
			var errors = response.StatusCode == HttpStatusCode.BadRequest
				? JsonSerializer.Deserialize<ErrorResponse>(body, EpiforgeJson.Options)?.Errors
				: null;
			return response.StatusCode switch {
				HttpStatusCode.BadRequest =>
					EpiforgeApiResult.NotAccepted with {
						Outcome = EpiforgeApiOutcome.Invalid,
						Errors = errors ?? new Dictionary<string, IReadOnlyList<string>>(),
					},
				HttpStatusCode.ServiceUnavailable =>
					EpiforgeApiResult.NotAccepted with {
						Outcome = EpiforgeApiOutcome.Disabled,
						RetryAfter = response.Headers.RetryAfter?.Delta,
					},
				_ => EpiforgeApiResult.NotAccepted with { Outcome = EpiforgeApiOutcome.Failed },
			};
		} catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested) {
			// The filter separates a timeout from caller cancellation: a cancelled caller token
			// propagates as an exception instead of becoming TimedOut.
			return EpiforgeApiResult.NotAccepted with { Outcome = EpiforgeApiOutcome.TimedOut };
		} catch (Exception exception) when (exception is HttpRequestException or InvalidOperationException or JsonException) {
			return EpiforgeApiResult.NotAccepted with { Outcome = EpiforgeApiOutcome.Failed };
		}
	}

	/// <summary>Submits a support request (<c>POST support/requests</c>).</summary>
	/// <param name="request">The request to submit. The caller's deliberately disclosed contact details and diagnostics
	/// are transmitted.</param>
	/// <param name="cancellationToken">A token that cancels the request early.</param>
	public Task<EpiforgeApiResult> PostSupportRequestAsync (SupportRequest request, CancellationToken cancellationToken = default) {
		ArgumentNullException.ThrowIfNull(request);
		// Support requests count as accepted only on 202; any other success code, such as 200,
		// falls through to Failed.
		return PostAsync("support/requests", request.ToJson(), HttpStatusCode.Accepted, cancellationToken);
	}

	/// <summary>Sends a usage ping (<c>POST usage/pings</c>).</summary>
	/// <param name="ping">The ping to send.</param>
	/// <param name="cancellationToken">A token that cancels the request early.</param>
	public Task<EpiforgeApiResult> PostUsagePingAsync (UsagePing ping, CancellationToken cancellationToken = default) {
		ArgumentNullException.ThrowIfNull(ping);
		// Pings count as accepted only on 204.
		return PostAsync("usage/pings", ping.ToJson(), HttpStatusCode.NoContent, cancellationToken);
	}

	/// <summary>The name Windows gives a processor architecture: <c>x64</c>, <c>x86</c>, <c>arm64</c>, and so on.</summary>
	public static string WindowsArchitecture (Architecture architecture) =>
		architecture.ToString().ToLowerInvariant();

	/// <summary>The body of a 400 answer: per-field error messages, keyed by field name (<c>*</c> for the whole request).</summary>
	sealed record ErrorResponse {
		public IReadOnlyDictionary<string, IReadOnlyList<string>>? Errors { get; init; }
	}
}
