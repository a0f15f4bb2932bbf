namespace Tachyon.Services.Epiforge;

/// <summary>The host's options for the Epiforge API client and the support request outbox.</summary>
public sealed record EpiforgeOptions {
	/// <summary>The app data directory; the support request outbox keeps its requests under it.</summary>
	public required string AppDataDirectory { get; init; }

	/// <summary>The address the API is reached at, or <see langword="null"/> for <see cref="EpiforgeApi.BaseAddress"/>.</summary>
	public Uri? BaseAddress { get; init; }
}
