using System.IO;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace Tachyon.Services.Epiforge;

/// <summary>A support request held on disk until it is acknowledged, or until it must be reported as undeliverable,
/// and awaiting a delivery attempt.</summary>
public sealed record PendingSupportRequest {

	/// <summary>When the request was first queued.</summary>
	public required DateTimeOffset CreatedAt { get; init; }

	/// <summary>The number of failed delivery attempts so far.</summary>
	public int Failures { get; init; }

	/// <summary>Whether this request was re-queued after reaching the <see cref="Failures"/> limit.</summary>
	public bool IsRenewed { get; init; }

	/// <summary>When the next delivery attempt may be made, or <see langword="null"/> for a request not known to be
	/// undelivered.</summary>
	public DateTimeOffset? NextAttemptAt { get; init; }

	/// <summary>The request handed to the Epiforge API.</summary>
	public required SupportRequest Request { get; init; }
}

/// <summary>A crash report held on disk until it is acknowledged.</summary>
public sealed record PendingCrashReport {

	/// <summary>When the crash was recorded.</summary>
	public required DateTimeOffset At { get; init; }

	/// <summary>The crashed application's <see cref="AppDescription"/>, or <see langword="null"/> when the report did not
	/// name one.</summary>
	public AppDescription? App { get; init; }

	/// <summary>The crash's signature.</summary>
	public required string CrashSignature { get; init; }

	/// <summary>The diagnostics submitted with the report.</summary>
	public required string Diagnostics { get; init; }
}

/// <summary>Holds and resends support requests until the Epiforge API acknowledges them.</summary>
/// <remarks>
/// <para>
/// A request is persisted to its own folder under the app data directory, then sent. An inconclusive result leaves the
/// request queued for retry after backoff. A request that cannot be delivered is reported through
/// <see cref="Abandoned"/>; <see cref="SendAsync"/> lets the caller resend one explicitly after correcting what rejected
/// it. Acknowledgment deletes the queued file.
/// </para>
/// <para>
/// Requests are persisted the moment they are handed to <see cref="SendAsync"/> and survive process exit.
/// </para>
/// </remarks>
public sealed partial class SupportRequestOutbox : IDisposable {
	/// <summary>
	/// Interval between periodic checks of the queue.
	/// </summary>
	static readonly TimeSpan checkInterval = TimeSpan.FromMinutes(15);
	static readonly TimeSpan giveUpAfter = TimeSpan.FromDays(7);
	/// <summary>
	/// Two quick retries: once a request has failed this many times, the next non-accepted result
	/// abandons it instead of retrying, provided communication is enabled.
	/// </summary>
	static readonly TimeSpan[] quickRetries = [TimeSpan.FromSeconds(10), TimeSpan.FromMinutes(1)];

	readonly IEpiforgeApi api;
	readonly string appVersion;
	ITimer? checkTimer;
	readonly DirectoryInfo directory;
	readonly CrashRedaction redaction;
	readonly CancellationTokenSource disposal = new();
	readonly Lock gate = new();
	/// <summary>
	/// Holds ids of requests currently being attempted, shared across threads under the gate.
	/// </summary>
	readonly HashSet<string> inFlight = [];
	bool isDisposed;
	bool isStarted;
	readonly ILogger<SupportRequestOutbox> logger;
	readonly Dictionary<string, ITimer> retryTimers = [];
	readonly IEpiforgeSettings settings;
	readonly TimeProvider timeProvider;

	/// <summary>An outbox that keeps its requests under the app data directory named by <paramref name="options"/>.</summary>
	public SupportRequestOutbox (IEpiforgeApi api, AppDescription app, CrashRedaction redaction, EpiforgeOptions options, IEpiforgeSettings settings, ILogger<SupportRequestOutbox> logger, TimeProvider timeProvider) {
		this.api = api;
		appVersion = app.Version;
		directory = new(Path.Join(options.AppDataDirectory, "SupportRequests"));
		this.redaction = redaction;
		this.settings = settings;
		this.logger = logger;
		this.timeProvider = timeProvider;
	}

	/// <summary>Raised from a background thread when a pending support request cannot be delivered to the Epiforge API.
	/// The request is left on disk as a dead-letter record; resend it explicitly with <see cref="SendAsync"/> after
	/// correcting what rejected it.</summary>
	public event EventHandler<SupportRequestOutboxEventArgs>? Abandoned;

	/// <summary>Raised from a background thread when a pending support request is acknowledged.</summary>
	public event EventHandler<SupportRequestOutboxEventArgs>? Delivered;

	/// <summary>Whether submission is currently attemptable.</summary>
	public bool CanSend => settings.IsEpiforgeCommunicationEnabled && settings.IsFirstRunComplete;

	/// <summary>
	/// Every branch refreshes the check timer before touching the stored file, so the timer
	/// reflects the queue after this attempt.
	/// </summary>
	async Task<SupportRequestSendResult> AttemptAsync (PendingSupportRequest pending) {
		// Nothing is sent while submission is not attemptable: the request stays queued.
		if (!CanSend) {
			UpdateCheckTimer();
			return new() { Outcome = SupportRequestSendOutcome.Failed };
		}
		var result = await api.PostSupportRequestAsync(pending.Request).ConfigureAwait(false);
		switch (result.Outcome) {
			case EpiforgeApiOutcome.Accepted:
				UpdateCheckTimer();
				Remove(pending);
				return new() { Outcome = SupportRequestSendOutcome.Accepted };

			// An invalid request is removed instead of retried, because resending it unchanged
			// would be rejected again.
			case EpiforgeApiOutcome.Invalid:
				UpdateCheckTimer();
				Remove(pending);
				return new() { Outcome = SupportRequestSendOutcome.BadRequest, Errors = result.Errors };

			default:
				UpdateCheckTimer();
				// Failures counts earlier failures: with two quick retries, the third non-accepted
				// result becomes AbandonedDowntime.
				var outcome = pending.Failures >= quickRetries.Length
					? SupportRequestSendOutcome.AbandonedDowntime
					: SupportRequestSendOutcome.Failed;
				// While communication is disabled, an exhausted request keeps retrying with
				// backoff instead of being set aside.
				if (outcome == SupportRequestSendOutcome.AbandonedDowntime && settings.IsEpiforgeCommunicationEnabled) {
					// A dead-letter copy is written before the queued file is removed, so a crash
					// between the two steps cannot lose the request.
					File.WriteAllText(PathFor("abandoned", pending), JsonSerializer.Serialize(pending, EpiforgeJson.Options));
					Remove(pending);
					NotifyAbandoned(pending);
					return new() { Outcome = outcome };
				}
				// The backoff is computed from the failure count before the increment, together
				// with any server Retry-After.
				var retry = pending with {
					Failures = pending.Failures + 1,
					NextAttemptAt = timeProvider.GetUtcNow() + BackoffDelay(pending.Failures, result.RetryAfter),
				};
				// The retry is persisted before it is scheduled, so a process exit does not lose
				// the new attempt time.
				Save(retry);
				ScheduleRetry(retry);
				return new() { Outcome = outcome, Errors = result.Errors };
		}
	}

	async Task AttemptInBackgroundAsync (PendingSupportRequest pending) {
		var result = await AttemptAsync(pending).ConfigureAwait(false);
		// Forbidden and BadRequest also raise Delivered, because the request left the queue with a
		// final answer.
		if (result.Outcome is SupportRequestSendOutcome.Accepted or SupportRequestSendOutcome.Forbidden or SupportRequestSendOutcome.BadRequest)
			NotifyDelivered(pending, result);
	}

	/// <summary>The delay before the next attempt: the quick retries first, then the check interval, or the server's
	/// Retry-After where that is longer.</summary>
	static TimeSpan BackoffDelay (int failures, TimeSpan? retryAfter) {
		var delay = failures < quickRetries.Length ? quickRetries[failures] : checkInterval;
		return retryAfter > delay ? retryAfter.Value : delay;
	}

	/// <summary>
	/// Gives up the queued requests older than <see cref="giveUpAfter"/>, and schedules an attempt of the others that
	/// have none scheduled or running, while submission is attemptable.
	/// </summary>
	void Check () {
		var now = timeProvider.GetUtcNow();
		foreach (var file in directory.CreateSubdirectory("pending").EnumerateFiles("*.json")) {
			try {
				var pending = JsonSerializer.Deserialize<PendingSupportRequest>(File.ReadAllText(file.FullName), EpiforgeJson.Options)!;
				var id = pending.Request.RequestId;
				lock (gate) {
					if (isDisposed || inFlight.Contains(id))
						continue;
					if (now < pending.CreatedAt + giveUpAfter) {
						if (CanSend && !retryTimers.ContainsKey(id))
							ScheduleRetry(pending);
						continue;
					}
					if (retryTimers.Remove(id, out var timer))
						timer.Dispose();
				}
				File.WriteAllText(PathFor("abandoned", pending), JsonSerializer.Serialize(pending, EpiforgeJson.Options));
				Remove(pending);
				NotifyAbandoned(pending);
			} catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException) {
				logger.LogWarning(exception, "Could not check the queued support request {File}", file.Name);
			}
		}
	}

	/// <summary>The file that holds <paramref name="pending"/> in one of the outbox's folders.</summary>
	string PathFor (string folder, PendingSupportRequest pending) =>
		Path.Join(directory.CreateSubdirectory(folder).FullName, $"{pending.Request.RequestId}.json");

	/// <summary>Stops the checks and the scheduled retries.</summary>
	public void Dispose () {
		lock (gate) {
			if (isDisposed)
				return;
			isDisposed = true;
			checkTimer?.Dispose();
			foreach (var timer in retryTimers.Values)
				timer.Dispose();
			retryTimers.Clear();
		}
		disposal.Cancel();
		disposal.Dispose();
	}

	void NotifyAbandoned (PendingSupportRequest pending) =>
		Abandoned?.Invoke(this, new() { Request = pending.Request, Result = new() { Outcome = SupportRequestSendOutcome.AbandonedDowntime } });

	void NotifyDelivered (PendingSupportRequest pending, SupportRequestSendResult result) =>
		Delivered?.Invoke(this, new() { Request = pending.Request, Result = result });

	void Remove (PendingSupportRequest pending) =>
		File.Delete(PathFor("pending", pending));

	/// <summary>Attempts a queued request in the background, unless it is already being attempted.</summary>
	async Task RetryAsync (PendingSupportRequest pending) {
		var id = pending.Request.RequestId;
		lock (gate) {
			if (retryTimers.Remove(id, out var timer))
				timer.Dispose();
			if (isDisposed || !inFlight.Add(id))
				return;
		}
		try {
			await AttemptInBackgroundAsync(pending).ConfigureAwait(false);
		} catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) {
			logger.LogWarning(exception, "Could not attempt the queued support request {RequestId}", id);
		} finally {
			lock (gate)
				inFlight.Remove(id);
		}
	}

	void Save (PendingSupportRequest pending) =>
		File.WriteAllText(PathFor("pending", pending), JsonSerializer.Serialize(pending, EpiforgeJson.Options));

	/// <summary>Schedules the next attempt of a queued request at its <see cref="PendingSupportRequest.NextAttemptAt"/>,
	/// or at once.</summary>
	void ScheduleRetry (PendingSupportRequest pending) {
		lock (gate) {
			if (isDisposed)
				return;
			if (retryTimers.Remove(pending.Request.RequestId, out var earlier))
				earlier.Dispose();
			var dueTime = (pending.NextAttemptAt ?? timeProvider.GetUtcNow()) - timeProvider.GetUtcNow();
			retryTimers[pending.Request.RequestId] = timeProvider.CreateTimer(_ => _ = Task.Run(() => RetryAsync(pending)), null, dueTime > TimeSpan.Zero ? dueTime : TimeSpan.Zero, Timeout.InfiniteTimeSpan);
		}
	}

	/// <summary>Starts the periodic check of the queue, and takes up the requests an earlier run left queued.</summary>
	public void Start () {
		lock (gate) {
			if (isStarted || isDisposed)
				return;
			isStarted = true;
		}
		UpdateCheckTimer();
		Check();
	}

	/// <summary>Starts the periodic check of the queue unless it runs already.</summary>
	void UpdateCheckTimer () {
		lock (gate)
			if (!isDisposed)
				checkTimer ??= timeProvider.CreateTimer(_ => Check(), null, checkInterval, checkInterval);
	}

	/// <summary>Sends a caller's request.</summary>
	/// <param name="request">The request to send.</param>
	/// <returns>The acknowledged result.</returns>
	/// <remarks>
	/// The request is persisted before the first attempt, so it survives process exit.
	/// </remarks>
	public async Task<SupportRequestSendResult> SendAsync (SupportRequest request) {
		// A crash report's diagnostics are redacted before they are saved or sent.
		if (request.Kind == SupportRequestKind.Crash)
			request = request with { Diagnostics = CrashReport.Redact(request.Diagnostics, redaction) };
		var pending = new PendingSupportRequest {
			CreatedAt = timeProvider.GetUtcNow(),
			Request = request,
		};
		lock (gate)
			inFlight.Add(request.RequestId);
		try {
			// The request is saved before the first attempt, so it survives a crash during the send.
			Save(pending);
			return await AttemptAsync(pending).ConfigureAwait(false);
		} finally {
			lock (gate)
				inFlight.Remove(request.RequestId);
		}
	}
}

/// <summary>Provides data for the support request outbox's interaction events.</summary>
public sealed class SupportRequestOutboxEventArgs : EventArgs {

	/// <summary>The request.</summary>
	public required SupportRequest Request { get; init; }

	/// <summary>The resulting outcome, and any per-field server error messages.</summary>
	public required SupportRequestSendResult Result { get; init; }
}

/// <summary>The outcome of sending a support request to the Epiforge API.</summary>
public enum SupportRequestSendOutcome {

	/// <summary>The request was acknowledged.</summary>
	Accepted,

	/// <summary>The request was left on disk for a later attempt.</summary>
	Failed,

	/// <summary>The request could not be delivered after repeated attempts and was set aside as undeliverable.</summary>
	AbandonedDowntime,

	/// <summary>The Epiforge API rejected the request itself -- retrying without changing it would be rejected
	/// again. Correct it and resend with <see cref="SupportRequestOutbox.SendAsync"/>.</summary>
	BadRequest,

	/// <summary>The request was not permitted.</summary>
	Forbidden
}

/// <summary>The result of an explicit <see cref="SupportRequestOutbox.SendAsync"/> call.</summary>
public sealed record SupportRequestSendResult {

	/// <summary>The outcome of the send.</summary>
	public SupportRequestSendOutcome Outcome { get; init; } = SupportRequestSendOutcome.Failed;

	/// <summary>When <see cref="Outcome"/> is <see cref="SupportRequestSendOutcome.BadRequest"/>, per-field error messages,
	/// keyed by the offending field name (with <c>*</c> for request-wide failures).</summary>
	public IReadOnlyDictionary<string, IReadOnlyList<string>> Errors { get; init; } = new Dictionary<string, IReadOnlyList<string>>();
}
