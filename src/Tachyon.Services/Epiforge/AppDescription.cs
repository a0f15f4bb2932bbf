namespace Tachyon.Services.Epiforge;

/// <summary>
/// Describes the application — its version, platform, channel, and the OS/architecture it runs on.
/// </summary>
public sealed record AppDescription
{
	/// <summary>"arm64" or "x64".</summary>
	public required string Architecture { get; init; }
	/// <summary>Delivery channel.</summary>
	public required string Channel { get; init; }
	/// <summary>A BCP 47 language tag.</summary>
	public required string Language { get; init; }
	/// <summary>Native kernel architecture.</summary>
	public string? OsArchitecture { get; init; }
	/// <summary>OS version.</summary>
	public required string OsVersion { get; init; }
	/// <summary>Runtime platform value.</summary>
	public required string Platform { get; init; }
	/// <summary>Version: major.minor[.revision].</summary>
	public required string Version { get; init; }
}
