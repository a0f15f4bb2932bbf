using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Tachyon.Services.Epiforge;

internal static class EpiforgeJson {
	/// <summary>
	/// The web defaults give camelCase names and case-insensitive reading; null members are left
	/// out of request bodies.
	/// </summary>
	static readonly JsonSerializerOptions options = new(JsonSerializerDefaults.Web) {
		DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
		Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
	};

	/// <summary>The serializer options for encoding API requests and decoding responses.</summary>
	public static JsonSerializerOptions Options => options;
}
