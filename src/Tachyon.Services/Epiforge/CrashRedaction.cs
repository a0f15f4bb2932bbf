using Tachyon.Data;

namespace Tachyon.Services.Epiforge;

/// <summary>
/// Privacy-sensitive values (local paths and user/machine identity) to redact
/// from crash stack traces and stored crash records before reporting.
/// </summary>
public sealed record CrashRedaction
{
	/// <summary>The app data directory (e.g. <c>~/Library/Application Support/app</c> or <c>%APPDATA%\app</c>).</summary>
	public string? AppDataDirectory { get; init; }

	/// <summary>The user's home directory.</summary>
	public string? HomeDirectory { get; init; }

	/// <summary>The machine name.</summary>
	public string? MachineName { get; init; }

	/// <summary>The user name.</summary>
	public string? UserName { get; init; }
}
