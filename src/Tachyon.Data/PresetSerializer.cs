using System.Text.Json;

namespace Tachyon.Data;

/// <summary>
/// Serializes <see cref="PresetDocument" /> to and from JSON.
/// </summary>
public static class PresetSerializer
{
	/// <summary>
	/// Both option sets share this limit, so indented and unindented output allow the same nesting.
	/// </summary>
	private const int maximumDepth = 256;

	private static readonly JsonSerializerOptions options = new()
	{
		WriteIndented = true,

		MaxDepth = maximumDepth,

		Converters = { new PresetEnumConverter() },
	};

	private static readonly JsonSerializerOptions unindentedOptions = new()
	{
		WriteIndented = false,

		MaxDepth = maximumDepth,

		Converters = { new PresetEnumConverter() },
	};



	/// <summary>
	/// Deserializes a preset document from a stream.
	/// </summary>
	public static async Task<PresetDocument> ReadAsync(Stream stream, CancellationToken cancellationToken = default)
	{
		(PresetDocument document, PresetFault? fault) = await TryReadAsync(stream, cancellationToken).ConfigureAwait(false);

		// A file that fails to read raises an exception here rather than yielding an empty document.
		if (fault is not null)
			throw new InvalidDataException($"{fault.Location}: {fault.Problem}");

		return document;
	}



	/// <summary>
	/// Attempts to deserialize a preset document from a stream, without throwing on a malformed file.
	/// </summary>
	public static async Task<(PresetDocument Document, PresetFault? Fault)> TryReadAsync(Stream stream, CancellationToken cancellationToken = default)
	{
		// Only malformed JSON and unknown time zones become faults; cancellation, I/O and other
		// errors still propagate to the caller.
		try
		{
			using JsonDocument json = await JsonDocument.ParseAsync(stream, cancellationToken: cancellationToken).ConfigureAwait(false);

			// The time zone lookup that can throw below happens while this document is built from
			// the parsed JSON.
			PresetDocument document = json.Deserialize<PresetDocument>(unindentedOptions)!;

			return (document, null);
		}
		catch (JsonException exception)
		{
			// An empty document goes with every fault, so callers never receive null.
			return (new PresetDocument { Name = string.Empty }, new PresetFault
			{
				Location = exception.Path + (exception as PresetJsonException)?.RelativePath,
				Problem = PresetJsonException.WithoutPosition(exception.Message),
				ValidInstead = (exception as PresetJsonException)?.ValidInstead ?? []
			});
		}
		catch (TimeZoneNotFoundException exception)
		{
			return (new PresetDocument { Name = string.Empty }, new PresetFault { Location = "$", Problem = exception.Message, ValidInstead = [] });
		}
	}



	/// <summary>
	/// Serializes a preset document to a stream, with indented formatting.
	/// </summary>
	public static async Task WriteAsync(Stream stream, PresetDocument document, CancellationToken cancellationToken = default)
	{
		// Flushing first writes any bytes already buffered in the stream ahead of the JSON.
		await stream.FlushAsync(cancellationToken).ConfigureAwait(false);

		await JsonSerializer.SerializeAsync(stream, document, options, cancellationToken).ConfigureAwait(false);
	}



	/// <summary>
	/// Serializes a preset document to a stream, without whitespace or indentation.
	/// </summary>
	public static async Task WriteUnindentedAsync(Stream stream, PresetDocument document, CancellationToken cancellationToken = default)
	{
		await stream.FlushAsync(cancellationToken).ConfigureAwait(false);

		await JsonSerializer.SerializeAsync(stream, document, unindentedOptions, cancellationToken).ConfigureAwait(false);
	}
}
