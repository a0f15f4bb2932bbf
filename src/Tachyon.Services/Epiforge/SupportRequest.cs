using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace Tachyon.Services.Epiforge;

/// <summary>The kind of a support request.</summary>
public enum SupportRequestKind {
	/// <summary>A general question about the tool.</summary>
	Question,
	/// <summary>A bug report.</summary>
	Bug,
	/// <summary>A suggested improvement.</summary>
	Enhancement,
	/// <summary>A vulnerability disclosure.</summary>
	Security,
	/// <summary>A private message to the maintainer.</summary>
	Direct,
	/// <summary>A user-submitted crash report.</summary>
	Crash,
}

/// <summary>A support request, submitted deliberately by the user.</summary>
/// <remarks>
/// Contact details are never collected automatically: a request carries whatever the caller put in
/// <see cref="Name"/>, <see cref="Email"/>, and <see cref="Diagnostics"/>.
/// </remarks>
public sealed record SupportRequest {

	/// <summary>The maximum length of <see cref="Name"/>, in characters.</summary>
	public const int NameLimit = 256;

	/// <summary>The maximum length of <see cref="Message"/>, in characters.</summary>
	public const int MessageLimit = 10000;

	/// <summary>The maximum length of <see cref="Diagnostics"/>, in characters.</summary>
	public const int DiagnosticsLimit = 40000;

	/// <summary>The maximum length of <see cref="CrashSignature"/>, in characters.</summary>
	public const int CrashSignatureLimit = 128;

	/// <summary>The maximum length of <see cref="Email"/>, in characters.</summary>
	public const int EmailLimit = 254;

	/// <summary>The maximum size of the serialized request body, in bytes.</summary>
	public const int BodyLimit = 65536;

	/// <summary>The product identifier for Grindstone.</summary>
	public const string GrindstoneProduct = "grindstone";

	/// <summary>A new support request with a freshly generated identifier and nothing else set.</summary>
	/// <param name="kind">The request's <see cref="Kind"/>.</param>
	/// <remarks>
	/// <see cref="RequestId"/> is generated once, at construction, so the same request keeps its id across retries.
	/// </remarks>
	[SetsRequiredMembers]
	public SupportRequest (SupportRequestKind kind) {
		// The identifier is fixed at construction so every retry of the same request carries the
		// same id.
		RequestId = Guid.NewGuid().ToString();
		Kind = kind;
	}

	/// <summary>The request's stable identifier: a retry reuses it.</summary>
	public required string RequestId { get; init; }

	/// <summary>The kind of the request.</summary>
	public required SupportRequestKind Kind { get; init; }

	/// <summary>The caller's product identifier -- typically <see cref="GrindstoneProduct"/> -- or <see langword="null"/>
	/// when the caller is unidentified.</summary>
	public string? Product { get; init; }

	/// <summary>The caller's name, or <see langword="null"/> when omitted.</summary>
	public string? Name { get; init; }

	/// <summary>Where to send the acknowledgment, or <see langword="null"/> for an anonymous request.</summary>
	public string? Email { get; init; }

	/// <summary>What is being reported, free-format.</summary>
	public string? Message { get; init; }

	/// <summary>The application's <see cref="AppDescription"/>, or <see langword="null"/>.</summary>
	public AppDescription? App { get; init; }

	/// <summary>The environment details gathered from the caller, free-format.</summary>
	public string? Diagnostics { get; init; }

	/// <summary>The crash signature for <see cref="SupportRequestKind.Crash"/> requests, or
	/// <see langword="null"/> otherwise.</summary>
	public string? CrashSignature { get; init; }

	/// <summary>The request as the API's JSON body.</summary>
	public string ToJson () => JsonSerializer.Serialize(this, EpiforgeJson.Options);
}
