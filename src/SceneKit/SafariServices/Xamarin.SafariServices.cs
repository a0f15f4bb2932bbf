/*
 * Ties SafariServices native types to managed ones. The two protocol proxies at the top pass a
 * handle and an ownership flag to a wrapper and name the protocol to match. The class proxies
 * resolve an Objective-C class by name and wrap a handle in the managed class of the same name.
 * All class proxies here report is_custom_type as false, and only the view controller delegate is
 * looked up under a prefixed name.
 */
using System;
using ObjCRuntime;
using Foundation;
namespace SafariServices {
	[ISFAddToHomeScreenActivityItem_Proxy]
	public sealed class ISFAddToHomeScreenActivityItem_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// In this file SFAddToHomeScreenActivityItem appears only through this protocol proxy; no
		/// class proxy is declared for it.
		/// </summary>
		public override INativeObject CreateObject (nint handle, bool owns) => new SFAddToHomeScreenActivityItemWrapper (handle, owns);
		public override string GetProtocolName () => "SFAddToHomeScreenActivityItem";
	}
	[ISFSafariViewControllerDelegate_Proxy]
	public sealed class ISFSafariViewControllerDelegate_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// Counterpart of SFSafariViewControllerDelegate_Proxy below: this one serves objects seen
		/// through the protocol, while that one serves the concrete delegate model class.
		/// </summary>
		public override INativeObject CreateObject (nint handle, bool owns) => new SFSafariViewControllerDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "SFSafariViewControllerDelegate";
	}
	[SFAuthenticationSession_Proxy]
	public sealed class SFAuthenticationSession_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFAuthenticationSession (handle);
		/// <summary>
		/// The flag is written before the handle is returned, so callers receive both results
		/// together; the lookup itself matches the class name exactly.
		/// </summary>
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFAuthenticationSession");
		}
	}
	[SFContentBlockerManager_Proxy]
	public sealed class SFContentBlockerManager_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFContentBlockerManager (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFContentBlockerManager");
		}
	}
	[SFContentBlockerState_Proxy]
	public sealed class SFContentBlockerState_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFContentBlockerState (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFContentBlockerState");
		}
	}
	[SFSafariExtensionManager_Proxy]
	public sealed class SFSafariExtensionManager_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariExtensionManager (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariExtensionManager");
		}
	}
	[SFSafariExtensionState_Proxy]
	public sealed class SFSafariExtensionState_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariExtensionState (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariExtensionState");
		}
	}
	[SFSafariSettings_Proxy]
	public sealed class SFSafariSettings_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariSettings (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariSettings");
		}
	}
	/// <summary>
	/// SFSafariViewController begins a run of proxies for the view controller and its related
	/// types. Each names its own class, so they do not depend on one another.
	/// </summary>
	[SFSafariViewController_Proxy]
	public sealed class SFSafariViewController_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariViewController (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariViewController");
		}
	}
	[SFSafariViewControllerActivityButton_Proxy]
	public sealed class SFSafariViewControllerActivityButton_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariViewControllerActivityButton (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariViewControllerActivityButton");
		}
	}
	[SFSafariViewControllerConfiguration_Proxy]
	public sealed class SFSafariViewControllerConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariViewControllerConfiguration (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariViewControllerConfiguration");
		}
	}
	[SFSafariViewControllerDataStore_Proxy]
	public sealed class SFSafariViewControllerDataStore_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariViewControllerDataStore (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariViewControllerDataStore");
		}
	}
	[SFSafariViewControllerDelegate_Proxy]
	public sealed class SFSafariViewControllerDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariViewControllerDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			// The delegate model resolves under a prefixed class name, the only such name in this
			// file. This string has to stay in step with the name under which that class exists in
			// the runtime.
			return Class.GetHandle ("Microsoft_MacCatalyst__SafariServices_SFSafariViewControllerDelegate");
		}
	}
	[SFSafariViewControllerPrewarmingToken_Proxy]
	public sealed class SFSafariViewControllerPrewarmingToken_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SFSafariViewControllerPrewarmingToken (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SFSafariViewControllerPrewarmingToken");
		}
	}
	[SSReadingList_Proxy]
	public sealed class SSReadingList_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// SSReadingList is the last proxy and the only one whose class name carries the SS prefix;
		/// the lookup uses the name exactly as written.
		/// </summary>
		public override NSObject CreateObject (nint handle) => new SSReadingList (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SSReadingList");
		}
	}
}
