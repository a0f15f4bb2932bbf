/*
 * Ties the CLLocationButton Objective-C class, looked up by name, to a factory that wraps a native
 * handle in a new managed CLLocationButton.
 */
#nullable enable

using System;
using Foundation;
using ObjCRuntime;

namespace CoreLocationUI {
	[CLLocationButton_Proxy]
	public sealed class CLLocationButton_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLLocationButton (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLLocationButton");
		}
	}
}
