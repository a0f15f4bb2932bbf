/*
 * Maps Objective-C WebKit classes to managed wrapper types. Each sealed class derives from
 * NSObjectProxyAttribute and overrides two methods. CreateObject wraps an existing native object
 * handle in a new instance of one WebKit type. GetClassHandle looks up that type's Objective-C
 * class by name through Class.GetHandle and reports, through its ref argument, whether the class
 * counts as an Objective-C subclass. The classes share no state, and each pair of methods works on
 * its own.
 */
using System;
using ObjCRuntime;
using Foundation;

namespace WebKit {
	/// <summary>
	/// The proxy class is also applied to itself as an attribute.
	/// </summary>
	[WKWebView_Proxy]
	public sealed class WKWebView_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			// The raw pointer is cast to NativeHandle to match the constructor overload, while the
			// appearance proxy passes the IntPtr straight through.
			return new global::WebKit.WKWebView ((NativeHandle) handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			// False here because WKWebView is looked up by its own Objective-C name.
			isObjCSubclass = false;
			return global::ObjCRuntime.Class.GetHandle ("WKWebView");
		}
	}
}

namespace WebKit__WKWebView {
	[WKWebViewAppearance_Proxy]
	public sealed class WKWebViewAppearance_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			return new global::WebKit.WKWebView.WKWebViewAppearance (handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			// Only this proxy reports true, and it returns a class name that is not a plain WebKit
			// name.
			isObjCSubclass = true;
			// The name joins the namespace, the outer type and the nested appearance type with
			// underscores.
			return global::ObjCRuntime.Class.GetHandle ("WebKit_WKWebView_WKWebViewAppearance");
		}
	}
}

namespace WebKit {
	[WKWebViewConfiguration_Proxy]
	public sealed class WKWebViewConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			return new global::WebKit.WKWebViewConfiguration ((NativeHandle) handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			isObjCSubclass = false;
			return global::ObjCRuntime.Class.GetHandle ("WKWebViewConfiguration");
		}
	}
}

namespace WebKit {
	[WKWindowFeatures_Proxy]
	public sealed class WKWindowFeatures_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			return new global::WebKit.WKWindowFeatures ((NativeHandle) handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			isObjCSubclass = false;
			return global::ObjCRuntime.Class.GetHandle ("WKWindowFeatures");
		}
	}
}

namespace WebKit {
	[WKWebsiteDataRecord_Proxy]
	public sealed class WKWebsiteDataRecord_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			return new global::WebKit.WKWebsiteDataRecord ((NativeHandle) handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			isObjCSubclass = false;
			return global::ObjCRuntime.Class.GetHandle ("WKWebsiteDataRecord");
		}
	}
}

namespace WebKit {
	[WKWebsiteDataStore_Proxy]
	public sealed class WKWebsiteDataStore_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			return new global::WebKit.WKWebsiteDataStore ((NativeHandle) handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			isObjCSubclass = false;
			return global::ObjCRuntime.Class.GetHandle ("WKWebsiteDataStore");
		}
	}
}

namespace WebKit {
	[WKWebpagePreferences_Proxy]
	public sealed class WKWebpagePreferences_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			return new global::WebKit.WKWebpagePreferences ((NativeHandle) handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			isObjCSubclass = false;
			return global::ObjCRuntime.Class.GetHandle ("WKWebpagePreferences");
		}
	}
}

namespace WebKit {
	[WKWebExtensionWindowConfiguration_Proxy]
	public sealed class WKWebExtensionWindowConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (IntPtr handle)
		{
			// Only the wrapped type and the looked-up class name change from one proxy to the
			// next.
			return new global::WebKit.WKWebExtensionWindowConfiguration ((NativeHandle) handle);
		}
		public override IntPtr GetClassHandle(ref bool isObjCSubclass)
		{
			isObjCSubclass = false;
			return global::ObjCRuntime.Class.GetHandle ("WKWebExtensionWindowConfiguration");
		}
	}
}
