/*
 * Lets the runtime turn SafetyKit handles into managed objects. Protocol proxies build wrappers
 * for the crash detection and emergency response delegates. Class proxies resolve each native
 * class by name and wrap a handle in the same-named managed class, so each of the two delegates
 * has both a protocol proxy and a class proxy.
 */
using System;
using ObjCRuntime;
using Foundation;
namespace SafetyKit {
	[ISACrashDetectionDelegate_Proxy]
	public sealed class ISACrashDetectionDelegate_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// The wrapper receives handle and owns as given; whatever owns implies is handled inside
		/// the wrapper's constructor, not here.
		/// </summary>
		public override INativeObject CreateObject (nint handle, bool owns) => new SACrashDetectionDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "SACrashDetectionDelegate";
	}
	[ISAEmergencyResponseDelegate_Proxy]
	public sealed class ISAEmergencyResponseDelegate_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new SAEmergencyResponseDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "SAEmergencyResponseDelegate";
	}
	[SACrashDetectionDelegate_Proxy]
	public sealed class SACrashDetectionDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SACrashDetectionDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			// Both delegate classes use a prefixed runtime name, while the event and manager
			// classes use bare framework names.
			return Class.GetHandle ("Microsoft_MacCatalyst__SafetyKit_SACrashDetectionDelegate");
		}
	}
	[SACrashDetectionEvent_Proxy]
	public sealed class SACrashDetectionEvent_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SACrashDetectionEvent (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SACrashDetectionEvent");
		}
	}
	[SACrashDetectionManager_Proxy]
	public sealed class SACrashDetectionManager_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SACrashDetectionManager (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SACrashDetectionManager");
		}
	}
	[SAEmergencyResponseDelegate_Proxy]
	public sealed class SAEmergencyResponseDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new SAEmergencyResponseDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__SafetyKit_SAEmergencyResponseDelegate");
		}
	}
	[SAEmergencyResponseManager_Proxy]
	public sealed class SAEmergencyResponseManager_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// SAEmergencyResponseManager is wrapped directly from its handle; this proxy attaches or
		/// looks up no delegate.
		/// </summary>
		public override NSObject CreateObject (nint handle) => new SAEmergencyResponseManager (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("SAEmergencyResponseManager");
		}
	}
}
