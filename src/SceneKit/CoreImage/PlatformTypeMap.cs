/*
 * Maps Core Image filter protocol names to factories that wrap a native object handle in a managed
 * wrapper type. Each class here derives from ProtocolProxyAttribute and overrides two members.
 * GetProtocolName returns the Objective-C protocol name, and CreateObject builds the matching
 * wrapper from a handle and an ownership flag. The classes share no state, and each is marked with
 * its own type as an attribute, so every pairing of name and wrapper is fixed at compile time.
 * There is no required order between the two members.
 */
#nullable enable

using System;
using ObjCRuntime;

#pragma warning disable APL0003

namespace CoreImage {
	/// <summary>
	/// Each proxy type carries itself as an attribute. A new entry should copy this self-decoration
	/// along with the sealed class and both overrides.
	/// </summary>
	[ICIToneCurveProtocol_Proxy]
	public sealed class ICIToneCurveProtocol_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// The handle and the owns flag are passed through unchanged, so any ownership decision
		/// rests with the wrapper constructor rather than this proxy. A new wrapper is created on
		/// every call.
		/// </summary>
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIToneCurveProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIToneCurve";
	}
	[ICIToneMapHeadroomProtocol_Proxy]
	public sealed class ICIToneMapHeadroomProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIToneMapHeadroomProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIToneMapHeadroom";
	}
	[ICITorusLensDistortionProtocol_Proxy]
	public sealed class ICITorusLensDistortionProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CITorusLensDistortionProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CITorusLensDistortion";
	}
	[ICITransitionFilterProtocol_Proxy]
	public sealed class ICITransitionFilterProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CITransitionFilterProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CITransitionFilter";
	}
	[ICITriangleKaleidoscopeProtocol_Proxy]
	public sealed class ICITriangleKaleidoscopeProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CITriangleKaleidoscopeProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CITriangleKaleidoscope";
	}
	[ICITriangleTileProtocol_Proxy]
	public sealed class ICITriangleTileProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CITriangleTileProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CITriangleTile";
	}
	[ICITwelvefoldReflectedTileProtocol_Proxy]
	public sealed class ICITwelvefoldReflectedTileProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CITwelvefoldReflectedTileProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CITwelvefoldReflectedTile";
	}
	[ICITwirlDistortionProtocol_Proxy]
	public sealed class ICITwirlDistortionProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CITwirlDistortionProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CITwirlDistortion";
	}
	[ICIUnsharpMaskProtocol_Proxy]
	public sealed class ICIUnsharpMaskProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIUnsharpMaskProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIUnsharpMask";
	}
	[ICIVibranceProtocol_Proxy]
	public sealed class ICIVibranceProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIVibranceProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIVibrance";
	}
	/// <summary>
	/// Entries are sorted by proxy class name, not by protocol name. That is why
	/// ICIVignetteEffectProtocol_Proxy comes before ICIVignetteProtocol_Proxy: E sorts before P,
	/// even though CIVignette would sort first.
	/// </summary>
	[ICIVignetteEffectProtocol_Proxy]
	public sealed class ICIVignetteEffectProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIVignetteEffectProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIVignetteEffect";
	}
	[ICIVignetteProtocol_Proxy]
	public sealed class ICIVignetteProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIVignetteProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIVignette";
	}
	[ICIVortexDistortionProtocol_Proxy]
	public sealed class ICIVortexDistortionProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIVortexDistortionProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIVortexDistortion";
	}
	[ICIWhitePointAdjustProtocol_Proxy]
	public sealed class ICIWhitePointAdjustProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIWhitePointAdjustProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIWhitePointAdjust";
	}
	[ICIXRayProtocol_Proxy]
	public sealed class ICIXRayProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIXRayProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIXRay";
	}
	[ICIZoomBlurProtocol_Proxy]
	public sealed class ICIZoomBlurProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CIZoomBlurProtocolWrapper (handle, owns);
		public override string GetProtocolName () => "CIZoomBlur";
	}
}
