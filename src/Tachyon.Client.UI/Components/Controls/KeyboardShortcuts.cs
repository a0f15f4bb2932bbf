/*
 * Names the Delete and Enter keys for shortcut text, using Backspace and Return on Apple
 * platforms.
 */
using Tachyon.Client.Internals;

namespace Tachyon.Client.Components.Controls;

internal static class KeyboardShortcuts
{
	static readonly bool isApplePlatform = Platform.IsApplePlatform;

	public static string Delete => isApplePlatform ? "Backspace" : "Delete";
	public static string Enter => isApplePlatform ? "Return" : "Enter";
}
