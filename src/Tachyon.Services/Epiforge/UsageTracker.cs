using Microsoft.Extensions.Logging;

namespace Tachyon.Services.Epiforge;

/// <summary>Sends a usage ping at most once per version per day.</summary>
/// <remarks>
/// A ping is sent while usage tracking is enabled and <see cref="IEpiforgeSettings.IsFirstRunComplete"/> is true, unless
/// the application's version is retired (<see cref="UsagePingRecord.RetiredVersion"/>), the
/// <see cref="UsagePingRecord.NotBefore"/> time has not arrived yet, or a ping for this version was already accepted
/// (<see cref="UsagePingRecord.SucceededOn"/>) or suppressed (<see cref="UsagePingRecord.SuppressedOn"/>) this same day.
/// </remarks>
public sealed class UsageTracker : IDisposable {

	static readonly TimeSpan checkInterval = TimeSpan.FromMinutes(15);

	readonly IEpiforgeApi api;
	readonly AppDescription app;
	ITimer? checkTimer;
	readonly Func<TimeSpan> dayChangeDelay;
	ITimer? delayedCheckTimer;
	readonly Lock gate = new();
	bool isDisposed;
	bool isStarted;
	DateOnly? lastCheckedDay;
	readonly ILogger<UsageTracker> logger;
	CancellationTokenSource? sendCancellation;
	Task? sending;
	readonly IEpiforgeSettings settings;
	readonly TimeProvider timeProvider;

	/// <summary>A tracker that pings for <paramref name="app"/> through <paramref name="api"/>.</summary>
	public UsageTracker (IEpiforgeApi api, AppDescription app, IEpiforgeSettings settings, ILogger<UsageTracker> logger, TimeProvider timeProvider) {
		this.api = api;
		this.app = app;
		this.settings = settings;
		this.logger = logger;
		this.timeProvider = timeProvider;
		// The time left until the next UTC midnight.
		dayChangeDelay = () => TimeSpan.FromDays(1) - timeProvider.GetUtcNow().TimeOfDay;
	}

	/// <summary>
	/// "Today" is the UTC date, so the once-a-day limit rolls over at UTC midnight, not local
	/// midnight.
	/// </summary>
	DateOnly Today => DateOnly.FromDateTime(timeProvider.GetUtcNow().UtcDateTime);

	/// <summary>Checks whether a usage ping is due and, if so, starts sending it.</summary>
	/// <returns>The sending task, or an already-completed task if no ping is being sent.</returns>
	/// <remarks>
	/// While a send is still running, the running send's task is returned.
	/// </remarks>
	public Task CheckAsync () {
		lock (gate) {
			if (isDisposed)
				return Task.CompletedTask;
			// A send still in progress is returned as is, so concurrent checks never start a
			// second ping.
			if (sending is { IsCompleted: false })
				return sending;
			if (!settings.IsUsageTrackingEnabled || !settings.IsFirstRunComplete)
				return Task.CompletedTask;

			var now = timeProvider.GetUtcNow();
			var today = DateOnly.FromDateTime(now.UtcDateTime);
			var record = settings.UsagePingRecord;
			// Each limit is tied to the current version, so a new version can ping the same day an
			// older version already did.
			if (record.RetiredVersion == app.Version
				|| record.NotBefore is { } notBefore && now < notBefore
				|| record.SuppressedOn == today && record.SuppressedVersion == app.Version
				|| record.SucceededOn == today && record.SucceededVersion == app.Version)
				return Task.CompletedTask;

			var installId = settings.UsageInstallId;
			// The install id is created lazily on the first ping and persisted so later pings
			// reuse it.
			if (installId is null or { Length: 0 }) {
				installId = Guid.NewGuid().ToString("N");
				settings.UsageInstallId = installId;
			}
			// The previous source is disposed only after any earlier send has completed, which the
			// check above ensures.
			sendCancellation?.Dispose();
			sendCancellation = new();
			sending = SendAsync(UsagePing.Create(installId, app), today, sendCancellation.Token);
			return sending;
		}
	}

	/// <summary>Stops the checks and cancels a running send.</summary>
	public void Dispose () {
		lock (gate) {
			if (isDisposed)
				return;
			isDisposed = true;
			checkTimer?.Dispose();
			delayedCheckTimer?.Dispose();
			sendCancellation?.Cancel();
		}
	}

	/// <summary>
	/// The send happens outside the lock; only the record update takes it.
	/// </summary>
	async Task SendAsync (UsagePing ping, DateOnly today, CancellationToken cancellationToken) {
		var result = await api.PostUsagePingAsync(ping, cancellationToken).ConfigureAwait(false);
		lock (gate) {
			// Clearing the field does not dispose the source.
			sendCancellation = null;
			// Only Accepted and Invalid are recorded; timeouts, rate limits and failures leave the
			// record unchanged, so the next check retries.
			if (result.Outcome == EpiforgeApiOutcome.Accepted) {
				settings.UsagePingRecord = settings.UsagePingRecord with {
					SucceededOn = today,
					SucceededVersion = app.Version,
				};
			} else if (result.Outcome == EpiforgeApiOutcome.Invalid) {
				// An invalid ping suppresses further pings for this version for the rest of the
				// UTC day, since resending it would be rejected again.
				settings.UsagePingRecord = settings.UsagePingRecord with {
					SuppressedOn = today,
					SuppressedVersion = app.Version,
				};
			}
		}
	}

	/// <summary>Checks at once, every <see cref="checkInterval"/> after that, and as each UTC day begins.</summary>
	public void Start () {
		lock (gate) {
			if (isStarted || isDisposed)
				return;
			isStarted = true;
			checkTimer = timeProvider.CreateTimer(_ => _ = CheckAsync(), null, TimeSpan.Zero, checkInterval);
			delayedCheckTimer = timeProvider.CreateTimer(_ => _ = CheckAsync(), null, dayChangeDelay(), TimeSpan.FromDays(1));
		}
	}
}
