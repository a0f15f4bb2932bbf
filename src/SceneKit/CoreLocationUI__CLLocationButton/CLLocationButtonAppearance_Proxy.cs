/*
 * Maps the nested CLLocationButtonAppearance type to a class whose name joins namespace, outer
 * type and inner type with underscores. Unlike the plain class proxies, isTypeOf is set to true.
 */
#nullable enable

using System;
using Foundation;
using ObjCRuntime;

namespace CoreLocationUI__CLLocationButton {
	[CLLocationButtonAppearance_Proxy]
	public sealed class CLLocationButtonAppearance_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new global::CoreLocationUI.CLLocationButton.CLLocationButtonAppearance (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = true;
			return Class.GetHandle ("CoreLocationUI_CLLocationButton_CLLocationButtonAppearance");
		}
	}
}
