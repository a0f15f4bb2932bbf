// Stands in for the vendor's support and usage server that EpiforgeApi posts to: POST support/requests (answered 202)
// and POST usage/pings (answered 204) under /api/v1/. It checks each body against the fields the client sends, refuses
// what does not fit (400 with per-field errors, 413 past the size limit, 415 for a body that is not JSON), and keeps
// what it accepts in memory, listed by GET on the same paths.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SupportServer;

/// <summary>The stand-in server, started in-process by <see cref="StartAsync"/> or from the command line.</summary>
public sealed class StandIn : IAsyncDisposable {

	/// <summary>The largest body accepted, in bytes (the client's SupportRequest.BodyLimit).</summary>
	const int bodyLimit = 65536;

	/// <summary>The string fields of a support request, with their length limits (the client's SupportRequest limits).</summary>
	static readonly Dictionary<string, int> supportRequestFields = new() {
		["requestId"] = 128, ["product"] = 64, ["name"] = 256, ["email"] = 254, ["message"] = 10000, ["diagnostics"] = 40000, ["crashSignature"] = 128,
	};

	/// <summary>The string fields of an application description, as a support request carries it.</summary>
	static readonly Dictionary<string, int> appFields = new() {
		["architecture"] = 32, ["channel"] = 64, ["language"] = 64, ["osArchitecture"] = 32, ["osVersion"] = 256, ["platform"] = 64, ["version"] = 64,
	};

	/// <summary>The string fields of a usage ping.</summary>
	static readonly Dictionary<string, int> usagePingFields = new(appFields) { ["installId"] = 64, ["product"] = 64 };

	/// <summary>The number of support request kinds the client knows (Question to Crash); Crash is the last.</summary>
	const int kindCount = 6;

	readonly WebApplication app;

	StandIn (WebApplication app) => this.app = app;

	/// <summary>The address to set as the client's base address: the server's root followed by <c>api/v1/</c>.</summary>
	public Uri BaseAddress => new(new Uri(app.Urls.First()), "api/v1/");

	/// <summary>What the server has accepted.</summary>
	public Received Received => app.Services.GetRequiredService<Received>();

	/// <summary>Builds the server; <paramref name="args"/> are ASP.NET Core's (for example <c>--urls</c>).</summary>
	/// <remarks>Without <c>--urls</c> it listens on <c>http://127.0.0.1:5080</c>.</remarks>
	public static WebApplication Build (string[] args) {
		var builder = WebApplication.CreateBuilder(args);
		if (builder.Configuration["urls"] is null)
			builder.WebHost.UseUrls("http://127.0.0.1:5080");
		builder.Services.AddSingleton<Received>();
		var app = builder.Build();
		app.MapPost("/api/v1/support/requests", (HttpRequest request, Received received) =>
			ReceiveAsync(request, ValidateSupportRequest, received.AddSupportRequest, Results.Accepted()));
		app.MapPost("/api/v1/usage/pings", (HttpRequest request, Received received) =>
			ReceiveAsync(request, ValidateUsagePing, received.AddUsagePing, Results.NoContent()));
		app.MapGet("/api/v1/support/requests", (Received received) => received.SupportRequests);
		app.MapGet("/api/v1/usage/pings", (Received received) => received.UsagePings);
		return app;
	}

	/// <summary>Checks that <paramref name="body"/> has only the named fields, the required ones among them, each string
	/// within its limit.</summary>
	static void CheckFields (JsonObject body, string prefix, IReadOnlyDictionary<string, int> strings, IEnumerable<string> required, IEnumerable<string> others, Dictionary<string, List<string>> errors) {
		foreach (var name in required.Where(name => body[name] is null))
			Error(errors, prefix + name, "The field is required.");
		foreach (var (name, value) in body) {
			if (strings.TryGetValue(name, out var limit)) {
				if (value is null)
					continue;
				if (value.GetValueKind() != JsonValueKind.String)
					Error(errors, prefix + name, "The field must be a string.");
				else if (value.GetValue<string>().Length > limit)
					Error(errors, prefix + name, $"The field must be at most {limit} characters long.");
			} else if (!others.Contains(name))
				Error(errors, prefix + name, "The field is unknown.");
		}
	}

	static void Error (Dictionary<string, List<string>> errors, string field, string message) {
		if (!errors.TryGetValue(field, out var messages))
			errors[field] = messages = [];
		messages.Add(message);
	}

	/// <summary>Reads, checks and keeps one body, answering <paramref name="accepted"/> once it is kept.</summary>
	static async Task<IResult> ReceiveAsync (HttpRequest request, Action<JsonObject, Dictionary<string, List<string>>> validate, Action<JsonObject> keep, IResult accepted) {
		if (request.ContentType?.StartsWith("application/json", StringComparison.OrdinalIgnoreCase) is not true)
			return Results.StatusCode(StatusCodes.Status415UnsupportedMediaType);
		using var buffer = new MemoryStream();
		await request.Body.CopyToAsync(buffer);
		if (buffer.Length > bodyLimit)
			return Results.StatusCode(StatusCodes.Status413PayloadTooLarge);
		var errors = new Dictionary<string, List<string>>();
		try {
			if (JsonNode.Parse(buffer.ToArray()) is JsonObject body) {
				validate(body, errors);
				if (errors.Count == 0) {
					keep(body);
					return accepted;
				}
			} else
				Error(errors, "*", "The body must be a JSON object.");
		} catch (JsonException exception) {
			Error(errors, "*", exception.Message);
		}
		return Results.BadRequest(new { errors });
	}

	/// <summary>Starts the server on 127.0.0.1 at <paramref name="port"/>, or at a free port for 0.</summary>
	public static async Task<StandIn> StartAsync (int port = 0) {
		var app = Build(["--urls", $"http://127.0.0.1:{port}", "--Logging:LogLevel:Default", "Warning"]);
		await app.StartAsync();
		return new(app);
	}

	/// <summary>Stops the server.</summary>
	public ValueTask DisposeAsync () => app.DisposeAsync();

	static void ValidateSupportRequest (JsonObject body, Dictionary<string, List<string>> errors) {
		CheckFields(body, "", supportRequestFields, ["requestId", "kind"], ["kind", "app"], errors);
		var kind = body["kind"] is JsonValue value && value.TryGetValue<int>(out var number) && number is >= 0 and < kindCount ? number : (int?)null;
		if (body["kind"] is not null && kind is null)
			Error(errors, "kind", $"The field must be a number from 0 to {kindCount - 1}.");
		if (kind == kindCount - 1 && body["crashSignature"] is null)
			Error(errors, "crashSignature", "A crash report must have a crash signature.");
		if (body["email"]?.GetValueKind() == JsonValueKind.String && !body["email"]!.GetValue<string>().Contains('@'))
			Error(errors, "email", "The field must be an email address.");
		if (body["app"] is JsonObject app)
			CheckFields(app, "app.", appFields, ["architecture", "channel", "language", "osVersion", "platform", "version"], [], errors);
		else if (body["app"] is not null)
			Error(errors, "app", "The field must be an object.");
	}

	static void ValidateUsagePing (JsonObject body, Dictionary<string, List<string>> errors) =>
		CheckFields(body, "", usagePingFields, ["architecture", "channel", "installId", "language", "osVersion", "platform", "version"], [], errors);
}

/// <summary>What the stand-in has accepted, in the order it arrived. A support request whose requestId it already holds
/// is answered as accepted and not kept twice.</summary>
public sealed class Received {
	readonly List<JsonObject> supportRequests = [];
	readonly List<JsonObject> usagePings = [];

	/// <summary>The support requests accepted so far.</summary>
	public IReadOnlyList<JsonObject> SupportRequests {
		get {
			lock (supportRequests)
				return [.. supportRequests];
		}
	}

	/// <summary>The usage pings accepted so far.</summary>
	public IReadOnlyList<JsonObject> UsagePings {
		get {
			lock (usagePings)
				return [.. usagePings];
		}
	}

	internal void AddSupportRequest (JsonObject request) {
		lock (supportRequests)
			if (!supportRequests.Any(kept => kept["requestId"]!.GetValue<string>() == request["requestId"]!.GetValue<string>()))
				supportRequests.Add(request);
	}

	internal void AddUsagePing (JsonObject ping) {
		lock (usagePings)
			usagePings.Add(ping);
	}
}
