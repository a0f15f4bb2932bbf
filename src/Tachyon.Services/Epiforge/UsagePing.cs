using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace Tachyon.Services.Epiforge;

/// <summary>A usage ping (<c>POST usage/pings</c>): anonymous, non-identifying, product-scoped metadata.</summary>
/// <remarks>
/// Only the fields defined below are ever transmitted.
/// </remarks>
public sealed record UsagePing {

	/// <summary>The application's delivery channel.</summary>
	public required string Channel { get; init; }

	/// <summary>The processor architecture the receiving application runs as.</summary>
	public required string Architecture { get; init; }

	/// <summary>The install's random identifier.</summary>
	public required string InstallId { get; init; }

	/// <summary>The interface's culture name.</summary>
	public required string Language { get; init; }

	/// <summary>The host operating system's processor architecture, independent of <see cref="Architecture"/>, or <see langword="null"/>.</summary>
	public string? OsArchitecture { get; init; }

	/// <summary>The host operating system's version string.</summary>
	public required string OsVersion { get; init; }

	/// <summary>The host operating system's execution platform.</summary>
	public required string Platform { get; init; }

	/// <summary>The receiving application's product identifier, or <see langword="null"/>.</summary>
	public string? Product { get; init; }

	/// <summary>The application's version string.</summary>
	public required string Version { get; init; }

	/// <summary>Creates a ping for the host operating system.</summary>
	public static UsagePing Create (string installationId, AppDescription app) =>
		new() {
			Channel = app.Channel,
			Architecture = EpiforgeApi.WindowsArchitecture(RuntimeInformation.ProcessArchitecture),
			InstallId = installationId,
			Language = CultureInfo.CurrentUICulture.Name,
			OsArchitecture = GetOsArchitecture(),
			OsVersion = Environment.OSVersion.VersionString,
			Platform = GetOperatingSystem(),
			Version = app.Version,
		};

	/// <summary>
	/// Some platforms cannot report the OS architecture; in that case the field is left out of the
	/// ping.
	/// </summary>
	static string? GetOsArchitecture () {
		try {
			return EpiforgeApi.WindowsArchitecture(RuntimeInformation.OSArchitecture);
		} catch (Exception exception) when (exception is InvalidOperationException or NotImplementedException or PlatformNotSupportedException) {
			return null;
		}
	}

	/// <summary>
	/// Platforms not listed fall back to the runtime's free-form OS description.
	/// </summary>
	static string GetOperatingSystem () =>
		OperatingSystem.IsWindows() ? "windows"
			: OperatingSystem.IsMacOS() ? "darwin"
				: OperatingSystem.IsLinux() ? "linux"
					: OperatingSystem.IsAndroid() ? "android"
						: OperatingSystem.IsIOS() ? "ios"
							: OperatingSystem.IsTvOS() ? "tvos"
								: OperatingSystem.IsMacCatalyst() ? "maccatalyst"
									: OperatingSystem.IsWasi() ? "wasi"
										: OperatingSystem.IsBrowser() ? "browser"
											: OperatingSystem.IsFreeBSD() ? "freebsd"
												: OperatingSystem.IsOSPlatform("solaris") ? "solaris"
													: RuntimeInformation.OSDescription;

	/// <summary>The ping as the API's JSON body.</summary>
	public string ToJson () => JsonSerializer.Serialize(this, EpiforgeJson.Options);
}

/// <summary>What a ping client remembers about its past usage pings, consulted before deciding to send another.</summary>
public sealed record UsagePingRecord {

	/// <summary>An empty record.</summary>
	public static UsagePingRecord Empty { get; } = new();

	/// <summary>The earliest time the next ping may be sent, or <see langword="null"/> for no such limit.</summary>
	public DateTimeOffset? NotBefore { get; init; }

	/// <summary>A version for which no more pings are sent.</summary>
	public string? RetiredVersion { get; init; }

	/// <summary>The day a ping was last accepted.</summary>
	public DateOnly? SucceededOn { get; init; }

	/// <summary>The version a ping was last accepted for.</summary>
	public string? SucceededVersion { get; init; }

	/// <summary>The day a same-day suppression was recorded for, if one is still remembered.</summary>
	public DateOnly? SuppressedOn { get; init; }

	/// <summary>The version a same-day suppression was recorded for.</summary>
	public string? SuppressedVersion { get; init; }

	/// <summary>The record as JSON, for the settings that keep it.</summary>
	public string Serialize () => JsonSerializer.Serialize(this);
}
