/*
 * Connects ReplayKit's native classes and protocols to managed types through two kinds of proxy.
 * Protocol proxies pair a protocol name with a wrapper factory that takes both the handle and an
 * ownership flag. Class proxies pair an Objective-C class name with a factory that takes only the
 * handle. Delegate model classes resolve under a prefixed name and framework classes under their
 * own name. The nested appearance proxy in the second namespace is the only one here that reports
 * a custom type.
 */
using System;
using ObjCRuntime;
using Foundation;
namespace ReplayKit {
	[IRPBroadcastActivityViewControllerDelegate_Proxy]
	public sealed class IRPBroadcastActivityViewControllerDelegate_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// The owns flag is passed unchanged to the wrapper, so whatever it means for the native
		/// reference is decided by the caller, not by this proxy.
		/// </summary>
		public override INativeObject CreateObject (nint handle, bool owns) => new RPBroadcastActivityViewControllerDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "RPBroadcastActivityViewControllerDelegate";
	}
	[IRPBroadcastControllerDelegate_Proxy]
	public sealed class IRPBroadcastControllerDelegate_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new RPBroadcastControllerDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "RPBroadcastControllerDelegate";
	}
	[IRPPreviewViewControllerDelegate_Proxy]
	public sealed class IRPPreviewViewControllerDelegate_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new RPPreviewViewControllerDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "RPPreviewViewControllerDelegate";
	}
	[IRPScreenRecorderDelegate_Proxy]
	public sealed class IRPScreenRecorderDelegate_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new RPScreenRecorderDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "RPScreenRecorderDelegate";
	}
	/// <summary>
	/// From here on the proxies are class proxies: GetHandle looks the name up in the Objective-C
	/// runtime, and CreateObject wraps a handle of that class.
	/// </summary>
	[RPBroadcastActivityViewController_Proxy]
	public sealed class RPBroadcastActivityViewController_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastActivityViewController (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPBroadcastActivityViewController");
		}
	}
	/// <summary>
	/// The delegate model for the broadcast activity view controller is looked up under a prefixed
	/// class name. RPBroadcastActivityViewController, just above, uses its bare name instead.
	/// </summary>
	[RPBroadcastActivityViewControllerDelegate_Proxy]
	public sealed class RPBroadcastActivityViewControllerDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastActivityViewControllerDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__ReplayKit_RPBroadcastActivityViewControllerDelegate");
		}
	}
	[RPBroadcastConfiguration_Proxy]
	public sealed class RPBroadcastConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastConfiguration (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPBroadcastConfiguration");
		}
	}
	[RPBroadcastController_Proxy]
	public sealed class RPBroadcastController_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastController (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPBroadcastController");
		}
	}
	/// <summary>
	/// RPBroadcastControllerDelegate is the second of four prefixed-name delegate proxies in this
	/// file; RPPreviewViewControllerDelegate and RPScreenRecorderDelegate follow further down.
	/// </summary>
	[RPBroadcastControllerDelegate_Proxy]
	public sealed class RPBroadcastControllerDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastControllerDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__ReplayKit_RPBroadcastControllerDelegate");
		}
	}
	[RPBroadcastHandler_Proxy]
	public sealed class RPBroadcastHandler_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastHandler (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPBroadcastHandler");
		}
	}
	/// <summary>
	/// Each handler class has its own proxy. A handle is wrapped only as the exact type of the
	/// proxy chosen, so no subclass detection happens here.
	/// </summary>
	[RPBroadcastMP4ClipHandler_Proxy]
	public sealed class RPBroadcastMP4ClipHandler_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastMP4ClipHandler (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPBroadcastMP4ClipHandler");
		}
	}
	[RPBroadcastSampleHandler_Proxy]
	public sealed class RPBroadcastSampleHandler_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPBroadcastSampleHandler (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPBroadcastSampleHandler");
		}
	}
	[RPPreviewViewController_Proxy]
	public sealed class RPPreviewViewController_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPPreviewViewController (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPPreviewViewController");
		}
	}
	[RPPreviewViewControllerDelegate_Proxy]
	public sealed class RPPreviewViewControllerDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPPreviewViewControllerDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__ReplayKit_RPPreviewViewControllerDelegate");
		}
	}
	[RPScreenRecorder_Proxy]
	public sealed class RPScreenRecorder_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPScreenRecorder (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPScreenRecorder");
		}
	}
	[RPScreenRecorderDelegate_Proxy]
	public sealed class RPScreenRecorderDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPScreenRecorderDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__ReplayKit_RPScreenRecorderDelegate");
		}
	}
	[RPSystemBroadcastPickerView_Proxy]
	public sealed class RPSystemBroadcastPickerView_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new RPSystemBroadcastPickerView (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("RPSystemBroadcastPickerView");
		}
	}
}
namespace ReplayKit__RPSystemBroadcastPickerView {
	/// <summary>
	/// This namespace holds the proxy for a type nested inside RPSystemBroadcastPickerView, which
	/// is why CreateObject spells out the full ReplayKit.RPSystemBroadcastPickerView path.
	/// </summary>
	[RPSystemBroadcastPickerViewAppearance_Proxy]
	public sealed class RPSystemBroadcastPickerViewAppearance_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new ReplayKit.RPSystemBroadcastPickerView.RPSystemBroadcastPickerViewAppearance (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			// is_custom_type is true here, the one such case in this file. The class name joins
			// namespace, outer type and nested type with underscores.
			is_custom_type = true;
			return Class.GetHandle ("ReplayKit_RPSystemBroadcastPickerView_RPSystemBroadcastPickerViewAppearance");
		}
	}
}
