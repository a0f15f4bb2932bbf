// Stands in for CommunityToolkit.Maui's UseMauiCommunityToolkit, which no registry here serves. Of the toolkit the head
// uses only the file saver, which needs no set-up, so this only hands the builder back.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

/// <summary>Sets up the toolkit in a MAUI app.</summary>
public static class AppBuilderExtensions
{
    /// <summary>Sets up the toolkit.</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
