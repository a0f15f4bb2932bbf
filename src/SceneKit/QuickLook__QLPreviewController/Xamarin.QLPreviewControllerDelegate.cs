/*
 * Proxy for a nested delegate class. It reports itself as a custom type and returns null instead
 * of building a managed object from a handle.
 */
using System;
using ObjCRuntime;
using Foundation;
namespace QuickLook__QLPreviewController {
	[_QLPreviewControllerDelegate_Proxy]
	public sealed class _QLPreviewControllerDelegate_Proxy : NSObjectProxyAttribute {
		public _QLPreviewControllerDelegate_Proxy ()
		{
		}

		public override NSObject CreateObject (nint handle)
		{
			return null;
		}

		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = true;
			return Class.GetHandle ("QuickLook_QLPreviewController__QLPreviewControllerDelegate");
		}
	}
}
