/*
 * Maps native objects to managed wrapper types for MapKit. Each sealed INativeObjectProxyAttribute
 * subclass is applied to itself and overrides CreateObject to build exactly one wrapper, passing
 * nint af and bool ag through unchanged and in order. No class holds fields, so every call stands
 * alone and returns a new object.
 */
namespace MapKit {
	[MKAnnotationWrapper_Proxy]
	public sealed class MKAnnotationWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The annotation wrapper is built like the delegate wrappers below; only the type differs.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKAnnotationWrapper (af, ag); }
	}
	[MKGeoJsonObjectWrapper_Proxy]
	public sealed class MKGeoJsonObjectWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKGeoJsonObjectWrapper (af, ag); }
	}
	[MKLocalSearchCompleterDelegateWrapper_Proxy]
	public sealed class MKLocalSearchCompleterDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Returns a new search-completer delegate wrapper; the same af gives a distinct object on
		/// each call.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKLocalSearchCompleterDelegateWrapper (af, ag); }
	}
	[MKLookAroundViewControllerDelegateWrapper_Proxy]
	public sealed class MKLookAroundViewControllerDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKLookAroundViewControllerDelegateWrapper (af, ag); }
	}
	[MKMapItemDetailViewControllerDelegateWrapper_Proxy]
	public sealed class MKMapItemDetailViewControllerDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKMapItemDetailViewControllerDelegateWrapper (af, ag); }
	}
	[MKMapViewDelegateWrapper_Proxy]
	public sealed class MKMapViewDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Never returns null, since the body is a single new expression.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKMapViewDelegateWrapper (af, ag); }
	}
	[MKOverlayWrapper_Proxy]
	public sealed class MKOverlayWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKOverlayWrapper (af, ag); }
	}
	[MKReverseGeocoderDelegateWrapper_Proxy]
	public sealed class MKReverseGeocoderDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Forwards af then ag with no check, as every proxy here does.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MKReverseGeocoderDelegateWrapper (af, ag); }
	}
} /* MapKit */
