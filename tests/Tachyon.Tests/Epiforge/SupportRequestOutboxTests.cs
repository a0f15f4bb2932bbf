/*
 * Drives the support request outbox against a local server from StandIn.StartAsync, with
 * EpiforgeHost's fake clock moved by hand so that retry and expiry delays pass at once. The tests
 * cover an accepted send that leaves nothing on disk and a bad request dropped with the server's
 * field errors. They also cover a failed send that is kept pending and later delivered, repeated
 * refusals that move a request to the abandoned folder, seven days of disabled communication that
 * do the same, and crash diagnostics whose home and app data folders are replaced before upload.
 */
using Autofac;
using SupportServer;
using Tachyon.Services.Epiforge;

namespace Tachyon.Tests.Epiforge;

public sealed class SupportRequestOutboxTests {
	/// <summary>
	/// This is a property, so each use builds a fresh request, and tests change copies of it with
	/// with-expressions.
	/// </summary>
	static SupportRequest Bug => new(SupportRequestKind.Bug) { Name = "Ada", Email = "ada@example.com", Message = "The readout stops.", App = EpiforgeHost.App };

	/// <summary>
	/// Returns a task that completes with the arguments of the first Delivered or Abandoned event,
	/// and its continuations run asynchronously rather than inside the outbox's event raise.
	/// </summary>
	static TaskCompletionSource<SupportRequestOutboxEventArgs> Watch (SupportRequestOutbox outbox, bool delivered) {
		var raised = new TaskCompletionSource<SupportRequestOutboxEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
		if (delivered)
			outbox.Delivered += (_, e) => raised.TrySetResult(e);
		else
			outbox.Abandoned += (_, e) => raised.TrySetResult(e);
		return raised;
	}

	[Fact]
	public async Task AcceptedRequestReachesTheServerWithItsFieldsAndLeavesTheDisk () {
		await using var server = await StandIn.StartAsync();
		using var host = new EpiforgeHost(server.BaseAddress);
		var request = Bug;

		var result = await host.Container.Resolve<SupportRequestOutbox>().SendAsync(request);

		Assert.Equal(SupportRequestSendOutcome.Accepted, result.Outcome);
		var received = Assert.Single(server.Received.SupportRequests);
		// The received body is JSON read by property name, and the kind arrives as its enum
		// number.
		Assert.Equal(request.RequestId, (string?)received["requestId"]);
		Assert.Equal((int)SupportRequestKind.Bug, (int?)received["kind"]);
		Assert.Equal("Ada", (string?)received["name"]);
		Assert.Equal("ada@example.com", (string?)received["email"]);
		Assert.Equal("The readout stops.", (string?)received["message"]);
		Assert.Equal("1.2.3", (string?)received["app"]!["version"]);
		Assert.Empty(host.Queued("pending"));
	}

	[Fact]
	public async Task InvalidRequestIsDroppedWithTheServersErrors () {
		await using var server = await StandIn.StartAsync();
		using var host = new EpiforgeHost(server.BaseAddress);

		// The server rejects the malformed email, and the request is dropped rather than queued
		// for retry.
		var result = await host.Container.Resolve<SupportRequestOutbox>().SendAsync(Bug with { Email = "ada" });

		Assert.Equal(SupportRequestSendOutcome.BadRequest, result.Outcome);
		Assert.Contains("email", result.Errors.Keys);
		Assert.Empty(server.Received.SupportRequests);
		Assert.Empty(host.Queued("pending"));
	}

	[Fact]
	public async Task RequestTheServerCannotTakeIsKeptAndRetried () {
		// A server is started and disposed only to take a port that nothing listens on, so the
		// first send fails.
		var stopped = await StandIn.StartAsync();
		var baseAddress = stopped.BaseAddress;
		await stopped.DisposeAsync();
		using var host = new EpiforgeHost(baseAddress);
		var outbox = host.Container.Resolve<SupportRequestOutbox>();
		var delivered = Watch(outbox, delivered: true);

		Assert.Equal(SupportRequestSendOutcome.Failed, (await outbox.SendAsync(Bug)).Outcome);
		Assert.Single(host.Queued("pending"));

		// The server restarts on the same port, and ten seconds on the clock bring the retry,
		// whose delivery is awaited for up to 30 real seconds.
		await using var server = await StandIn.StartAsync(baseAddress.Port);
		host.Clock.Advance(TimeSpan.FromSeconds(10));
		Assert.Equal(SupportRequestSendOutcome.Accepted, (await delivered.Task.WaitAsync(TimeSpan.FromSeconds(30))).Result.Outcome);
		Assert.Single(server.Received.SupportRequests);
		Assert.Empty(host.Queued("pending"));
	}

	[Fact]
	public async Task RefusedRequestIsSetAsideAfterTheQuickRetries () {
		await using var server = await StandIn.StartAsync();
		using var host = new EpiforgeHost(server.BaseAddress);
		var outbox = host.Container.Resolve<SupportRequestOutbox>();
		var abandoned = Watch(outbox, delivered: false);

		// Past the server's size limit: refused with 413, which the client cannot tell from an outage.
		Assert.Equal(SupportRequestSendOutcome.Failed, (await outbox.SendAsync(Bug with { Diagnostics = new('x', 70000) })).Outcome);
		Assert.Single(host.Queued("pending"));
		// Retried after 10 seconds and after a minute more; the third refusal sets it aside, long before seven days.
		for (var started = DateTime.UtcNow; !abandoned.Task.IsCompleted && DateTime.UtcNow - started < TimeSpan.FromSeconds(30);) {
			host.Clock.Advance(TimeSpan.FromSeconds(5));
			await Task.Delay(50);
		}

		// A zero timeout throws if the loop ended on time rather than on the event.
		Assert.Equal(SupportRequestSendOutcome.AbandonedDowntime, (await abandoned.Task.WaitAsync(TimeSpan.Zero)).Result.Outcome);
		Assert.Empty(host.Queued("pending"));
		Assert.Single(host.Queued("abandoned"));
		Assert.Empty(server.Received.SupportRequests);
	}

	[Fact]
	public async Task RequestIsNotSentWhileCommunicationIsOffAndIsGivenUpAfterSevenDays () {
		await using var server = await StandIn.StartAsync();
		using var host = new EpiforgeHost(server.BaseAddress);
		var outbox = host.Container.Resolve<SupportRequestOutbox>();
		var abandoned = Watch(outbox, delivered: false);
		host.Settings.IsEpiforgeCommunicationEnabled = false;

		Assert.Equal(SupportRequestSendOutcome.Failed, (await outbox.SendAsync(Bug)).Outcome);
		// At fifteen minutes short of seven days the request is still pending, and the last 15
		// minutes cross the limit.
		host.Clock.Advance(TimeSpan.FromDays(7) - TimeSpan.FromMinutes(15));
		Assert.Single(host.Queued("pending"));
		Assert.False(abandoned.Task.IsCompleted);
		host.Clock.Advance(TimeSpan.FromMinutes(15));

		// This is checked without awaiting, so abandonment is expected to complete during Advance
		// itself.
		Assert.True(abandoned.Task.IsCompleted);
		Assert.Empty(host.Queued("pending"));
		Assert.Single(host.Queued("abandoned"));
		Assert.Empty(server.Received.SupportRequests);
	}

	[Fact]
	public async Task CrashReportIsRedactedBeforeItIsSent () {
		await using var server = await StandIn.StartAsync();
		using var host = new EpiforgeHost(server.BaseAddress);
		var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		var crash = new SupportRequest(SupportRequestKind.Crash) {
			CrashSignature = "NullReferenceException at Home.Render",
			Diagnostics = $"at Home.Render() in {home}/src/Home.razor.cs:line 9\nwhile opening {host.AppDataDirectory}/Workspaces/Mine.db",
		};

		await host.Container.Resolve<SupportRequestOutbox>().SendAsync(crash);

		// Only the profile path and the app data folder are replaced by CrashReport's
		// placeholders, and the rest of each line arrives as written.
		Assert.Equal(
			$"at Home.Render() in {CrashReport.HomePlaceholder}/src/Home.razor.cs:line 9\nwhile opening {CrashReport.AppDataPlaceholder}/Workspaces/Mine.db",
			(string?)Assert.Single(server.Received.SupportRequests)["diagnostics"]);
	}
}
