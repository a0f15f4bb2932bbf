using Autofac;
using Microsoft.Extensions.Time.Testing;
using Tachyon.Services;
using Tachyon.Services.Epiforge;

namespace Tachyon.Tests.Epiforge;

/// <summary>The services as <see cref="ContainerConfiguration"/> registers them, with the host's part played here: a
/// fake clock, settings in memory, an app data folder of its own, and the API pointed at the stand-in server.</summary>
sealed class EpiforgeHost : IDisposable {
	public static AppDescription App { get; } = new() { Architecture = "x64", Channel = "test", Language = "en-US", OsVersion = "test", Platform = "linux", Version = "1.2.3" };

	public string AppDataDirectory { get; } = Directory.CreateTempSubdirectory().FullName;
	public FakeTimeProvider Clock { get; } = new();
	public IContainer Container { get; }
	public InMemorySettings Settings { get; } = new();

	public EpiforgeHost (Uri baseAddress) {
		var builder = new ContainerBuilder().RegisterTachyonServices();
		builder.RegisterInstance(App);
		builder.RegisterInstance(Settings).As<IEpiforgeSettings>();
		builder.RegisterInstance(new EpiforgeOptions { AppDataDirectory = AppDataDirectory, BaseAddress = baseAddress });
		builder.RegisterInstance(Clock).As<TimeProvider>();
		Container = builder.Build();
	}

	public void Dispose () {
		Container.Dispose();
		Directory.Delete(AppDataDirectory, recursive: true);
	}

	/// <summary>The files in one of the outbox's folders.</summary>
	public string[] Queued (string folder) =>
		Directory.Exists(Path.Join(AppDataDirectory, "SupportRequests", folder)) ? Directory.GetFiles(Path.Join(AppDataDirectory, "SupportRequests", folder)) : [];

	public sealed class InMemorySettings : IEpiforgeSettings {
		public bool IsEpiforgeCommunicationEnabled { get; set; } = true;
		public bool IsFirstRunComplete { get; set; } = true;
		public bool IsUsageTrackingEnabled { get; set; } = true;
		public string? SupportRequestsRetiredVersion { get; set; }
		public string? UsageInstallId { get; set; }
		public UsagePingRecord UsagePingRecord { get; set; } = UsagePingRecord.Empty;
		public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged { add { } remove { } }
	}
}
