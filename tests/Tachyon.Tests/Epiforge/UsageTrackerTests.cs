/*
 * Checks that the usage tracker sends nothing while tracking is off. With tracking on it must send
 * one ping per version and UTC day, carrying the version and the install id it stores in settings,
 * and a second ping once the fake clock moves a day.
 */
using Autofac;
using SupportServer;
using Tachyon.Services.Epiforge;

namespace Tachyon.Tests.Epiforge;

public sealed class UsageTrackerTests {
	[Fact]
	public async Task PingIsSentOncePerVersionAndUtcDayAndNotWhileTrackingIsOff () {
		await using var server = await StandIn.StartAsync();
		using var host = new EpiforgeHost(server.BaseAddress);
		var tracker = host.Container.Resolve<UsageTracker>();

		host.Settings.IsUsageTrackingEnabled = false;
		await tracker.CheckAsync();
		Assert.Empty(server.Received.UsagePings);

		host.Settings.IsUsageTrackingEnabled = true;
		await tracker.CheckAsync();
		await tracker.CheckAsync();
		var ping = Assert.Single(server.Received.UsagePings);
		Assert.Equal("1.2.3", (string?)ping["version"]);
		Assert.Equal(host.Settings.UsageInstallId, (string?)ping["installId"]);

		host.Clock.Advance(TimeSpan.FromDays(1));
		await tracker.CheckAsync();
		Assert.Equal(2, server.Received.UsagePings.Count);
	}
}
