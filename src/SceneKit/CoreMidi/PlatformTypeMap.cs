/*
 * Registers proxies that tie Core MIDI Objective-C classes and one protocol to managed types.
 * Class proxies derive from NSObjectProxyAttribute, wrap a handle in a new managed instance, and
 * look up the class by name with isTypeOf set to false. The protocol proxy derives from
 * ProtocolProxyAttribute and passes the handle and owns flag to a wrapper. Managed names spell the
 * acronyms in mixed case while native names keep them upper case, so the looked-up strings differ
 * from the type names. The proxies hold no state.
 */
#nullable enable

using System;
using Foundation;
using ObjCRuntime;

namespace CoreMidi {
	/// <summary>
	/// The protocol name keeps MIDICI in upper case. IMidiCIProfileResponderDelegate_Proxy maps to
	/// MIDICIProfileResponderDelegate, not to the managed spelling.
	/// </summary>
	[IMidiCIProfileResponderDelegate_Proxy]
	public sealed class IMidiCIProfileResponderDelegate_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// owns is forwarded unchanged, which leaves ownership handling to the wrapper constructor.
		/// </summary>
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new MidiCIProfileResponderDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "MIDICIProfileResponderDelegate";
	}
	[Midi2DeviceInfo_Proxy]
	public sealed class Midi2DeviceInfo_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new Midi2DeviceInfo (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			// This shows the casing rule: managed Midi2DeviceInfo looks up MIDI2DeviceInfo. Using
			// the managed spelling here would name a different class.
			return Class.GetHandle ("MIDI2DeviceInfo");
		}
	}

	/// <summary>
	/// Each class proxy builds exactly the type it names with the single-handle constructor,
	/// creating a new object on every call.
	/// </summary>
	[MidiCIDevice_Proxy]
	public sealed class MidiCIDevice_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIDevice (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIDevice");
		}
	}

	[MidiCIDeviceInfo_Proxy]
	public sealed class MidiCIDeviceInfo_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIDeviceInfo (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIDeviceInfo");
		}
	}

	[MidiCIDeviceManager_Proxy]
	public sealed class MidiCIDeviceManager_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIDeviceManager (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIDeviceManager");
		}
	}

	[MidiCIDiscoveredNode_Proxy]
	public sealed class MidiCIDiscoveredNode_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIDiscoveredNode (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIDiscoveredNode");
		}
	}

	[MidiCIDiscoveryManager_Proxy]
	public sealed class MidiCIDiscoveryManager_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIDiscoveryManager (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIDiscoveryManager");
		}
	}

	[MidiCIProfile_Proxy]
	public sealed class MidiCIProfile_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIProfile (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIProfile");
		}
	}

	/// <summary>
	/// This class proxy covers the same delegate as IMidiCIProfileResponderDelegate_Proxy at the
	/// top of this file. Here the name is a prefixed form built from a platform prefix, the
	/// namespace and the type, instead of the bare protocol name.
	/// </summary>
	[MidiCIProfileResponderDelegate_Proxy]
	public sealed class MidiCIProfileResponderDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIProfileResponderDelegate (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__CoreMidi_MidiCIProfileResponderDelegate");
		}
	}

	[MidiCIProfileState_Proxy]
	public sealed class MidiCIProfileState_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIProfileState (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIProfileState");
		}
	}

	[MidiCIResponder_Proxy]
	public sealed class MidiCIResponder_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCIResponder (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICIResponder");
		}
	}

	[MidiCISession_Proxy]
	public sealed class MidiCISession_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiCISession (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDICISession");
		}
	}

	/// <summary>
	/// The network types follow the same rule: MidiNetwork becomes MIDINetwork in the native name.
	/// </summary>
	[MidiNetworkConnection_Proxy]
	public sealed class MidiNetworkConnection_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiNetworkConnection (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDINetworkConnection");
		}
	}

	[MidiNetworkHost_Proxy]
	public sealed class MidiNetworkHost_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiNetworkHost (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDINetworkHost");
		}
	}

	[MidiNetworkSession_Proxy]
	public sealed class MidiNetworkSession_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiNetworkSession (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("MIDINetworkSession");
		}
	}

	[MidiUmpCIProfile_Proxy]
	public sealed class MidiUmpCIProfile_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new MidiUmpCIProfile (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			// Ump is also written in upper case natively, so MidiUmpCIProfile looks up
			// MIDIUMPCIProfile.
			return Class.GetHandle ("MIDIUMPCIProfile");
		}
	}
}
