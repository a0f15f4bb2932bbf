namespace Tachyon.Services.Epiforge;

/// <summary>The Epiforge website's public contact and support addresses.</summary>
public static class EpiforgeLinks {
	static readonly Uri contact = new("https://vendor.example/contact");
	static readonly Uri grindstoneSupport = new("https://vendor.example/grindstone/support");
	/// <summary>
	/// Help pages are addressed under this field's address.
	/// </summary>
	static readonly Uri tachyonSupport = new("https://vendor.example/tachyon/support");

	/// <summary>The URI for contacting the maintainer through the Epiforge website.</summary>
	public static Uri Contact => contact;

	/// <summary>The URI of the Grindstone support portal.</summary>
	public static Uri Support => grindstoneSupport;

	/// <summary>The URI of a help page, from one of the <see cref="HelpAddresses"/>.</summary>
	public static Uri GetHelpUrl (string address) => new($"{tachyonSupport}/{address}");
}
