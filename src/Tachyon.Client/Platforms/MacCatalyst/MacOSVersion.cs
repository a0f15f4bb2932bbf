using System.Runtime.InteropServices;

namespace Tachyon.Client.Platforms.MacCatalyst;

/// <summary>
/// A helper for reading hardware and operating-system version values through BSD management interfaces.
/// </summary>
internal static class MacOSVersion
{
    private static class NativeMethods
    {
        /// <summary>
        /// The name is passed as a null-terminated byte array; oldLength gives the buffer size on
        /// input and the bytes written on output.
        /// </summary>
        [DllImport("/usr/lib/libSystem.dylib", EntryPoint = "sysctlbyname")]
        internal static extern int sysctlbyname(byte[] name, byte[] oldValue, ref nuint oldLength, nint newValue, nuint newLength);
    }
}
