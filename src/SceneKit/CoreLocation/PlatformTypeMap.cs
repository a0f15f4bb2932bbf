/*
 * Registers proxy attributes that tie Core Location Objective-C classes and protocols to the
 * managed types that represent them. Most classes derive from NSObjectProxyAttribute. Their
 * CreateObject wraps a native handle in a new managed instance, and their GetClassHandle looks up
 * the Objective-C class by name through Class.GetHandle while reporting isTypeOf through an out
 * parameter. Two classes derive from ProtocolProxyAttribute instead and pair a protocol name with
 * a wrapper factory. One proxy sits in its own namespace, returns no object and reports isTypeOf
 * as true. The proxies hold no state, so their members can be called in any order.
 */
#nullable enable

using System;
using Foundation;
using ObjCRuntime;

namespace CoreLocation {
	/// <summary>
	/// GetClassHandle resolves the class name again on each call, since nothing is cached in the
	/// proxy.
	/// </summary>
	[CLBackgroundActivitySession_Proxy]
	public sealed class CLBackgroundActivitySession_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// The constructor used here takes only the handle. Unlike the protocol proxies at the end
		/// of the file, there is no owns flag to pass along.
		/// </summary>
		public override NSObject? CreateObject (IntPtr handle) => new CLBackgroundActivitySession (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			// isTypeOf is an out parameter, so it must be assigned before returning. Every plain
			// class proxy in this file sets it to false.
			isTypeOf = false;
			return Class.GetHandle ("CLBackgroundActivitySession");
		}
	}

	[CLBackgroundActivitySessionDiagnostic_Proxy]
	public sealed class CLBackgroundActivitySessionDiagnostic_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLBackgroundActivitySessionDiagnostic (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLBackgroundActivitySessionDiagnostic");
		}
	}

	[CLBeacon_Proxy]
	public sealed class CLBeacon_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLBeacon (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			// For most proxies the looked-up string equals the managed class name; for example,
			// CLBeacon_Proxy looks up CLBeacon. A misspelt name would look up a different or
			// nonexistent class.
			return Class.GetHandle ("CLBeacon");
		}
	}

	[CLBeaconIdentityCondition_Proxy]
	public sealed class CLBeaconIdentityCondition_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLBeaconIdentityCondition (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLBeaconIdentityCondition");
		}
	}

	[CLBeaconIdentityConstraint_Proxy]
	public sealed class CLBeaconIdentityConstraint_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLBeaconIdentityConstraint (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLBeaconIdentityConstraint");
		}
	}

	[CLBeaconRegion_Proxy]
	public sealed class CLBeaconRegion_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLBeaconRegion (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLBeaconRegion");
		}
	}

	[CLCircularGeographicCondition_Proxy]
	public sealed class CLCircularGeographicCondition_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLCircularGeographicCondition (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLCircularGeographicCondition");
		}
	}

	[CLCircularRegion_Proxy]
	public sealed class CLCircularRegion_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLCircularRegion (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLCircularRegion");
		}
	}

	[CLCondition_Proxy]
	public sealed class CLCondition_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLCondition (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLCondition");
		}
	}

	[CLFloor_Proxy]
	public sealed class CLFloor_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLFloor (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLFloor");
		}
	}

	[CLGeocoder_Proxy]
	public sealed class CLGeocoder_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLGeocoder (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLGeocoder");
		}
	}

	[CLHeading_Proxy]
	public sealed class CLHeading_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLHeading (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLHeading");
		}
	}

	[CLLocation_Proxy]
	public sealed class CLLocation_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLLocation (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLLocation");
		}
	}

	[CLLocationManager_Proxy]
	public sealed class CLLocationManager_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLLocationManager (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLLocationManager");
		}
	}
}

namespace CoreLocation__CLLocationManager {
	/// <summary>
	/// The Objective-C name joins the namespace and type with underscores. Namespace
	/// CoreLocation__CLLocationManager plus type _CLLocationManagerDelegate gives
	/// CoreLocation_CLLocationManager__CLLocationManagerDelegate.
	/// </summary>
	[_CLLocationManagerDelegate_Proxy]
	public sealed class _CLLocationManagerDelegate_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// CreateObject returns null rather than an instance, so this proxy supplies only a class
		/// handle and no managed object.
		/// </summary>
		public override NSObject? CreateObject (IntPtr handle) => null;
		public override nint GetClassHandle (out bool isTypeOf) {
			// Unlike the plain class proxies, isTypeOf is true here, paired with the null factory
			// result above.
			isTypeOf = true;
			return Class.GetHandle ("CoreLocation_CLLocationManager__CLLocationManagerDelegate");
		}
	}
}

namespace CoreLocation {
	/// <summary>
	/// This proxy and ICLLocationManagerDelegate_Proxy further down cover the same delegate in two
	/// ways. This one is a concrete managed class looked up under its own class name. The other is
	/// a protocol wrapper built from a handle and an owns flag.
	/// </summary>
	[CLLocationManagerDelegate_Proxy]
	public sealed class CLLocationManagerDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLLocationManagerDelegate (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			// The looked-up name is not the bare delegate name. It is a prefixed form that joins a
			// platform prefix, the namespace and the managed type name.
			return Class.GetHandle ("Microsoft_MacCatalyst__CoreLocation_CLLocationManagerDelegate");
		}
	}

	[CLLocationSourceInformation_Proxy]
	public sealed class CLLocationSourceInformation_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLLocationSourceInformation (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLLocationSourceInformation");
		}
	}

	[CLLocationUpdater_Proxy]
	public sealed class CLLocationUpdater_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLLocationUpdater (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLLocationUpdater");
		}
	}

	[CLMonitor_Proxy]
	public sealed class CLMonitor_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLMonitor (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLMonitor");
		}
	}

	[CLMonitorConfiguration_Proxy]
	public sealed class CLMonitorConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLMonitorConfiguration (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLMonitorConfiguration");
		}
	}

	[CLMonitoringEvent_Proxy]
	public sealed class CLMonitoringEvent_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLMonitoringEvent (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLMonitoringEvent");
		}
	}

	[CLMonitoringRecord_Proxy]
	public sealed class CLMonitoringRecord_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLMonitoringRecord (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLMonitoringRecord");
		}
	}

	[CLPlacemark_Proxy]
	public sealed class CLPlacemark_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLPlacemark (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLPlacemark");
		}
	}

	/// <summary>
	/// Each proxy constructs exactly the type it names. That is why CLBeaconRegion and
	/// CLCircularRegion have entries separate from CLRegion.
	/// </summary>
	[CLRegion_Proxy]
	public sealed class CLRegion_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLRegion (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLRegion");
		}
	}

	[CLServiceSession_Proxy]
	public sealed class CLServiceSession_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLServiceSession (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLServiceSession");
		}
	}

	[CLServiceSessionDiagnostic_Proxy]
	public sealed class CLServiceSessionDiagnostic_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLServiceSessionDiagnostic (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLServiceSessionDiagnostic");
		}
	}

	[CLUpdate_Proxy]
	public sealed class CLUpdate_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLUpdate (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLUpdate");
		}
	}

	[CLVisit_Proxy]
	public sealed class CLVisit_Proxy : NSObjectProxyAttribute {
		public override NSObject? CreateObject (IntPtr handle) => new CLVisit (handle);
		public override nint GetClassHandle (out bool isTypeOf) {
			isTypeOf = false;
			return Class.GetHandle ("CLVisit");
		}
	}

	[ICLBodyIdentifiable_Proxy]
	public sealed class ICLBodyIdentifiable_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CLBodyIdentifiableWrapper (handle, owns);
		public override string GetProtocolName () => "CLBodyIdentifiable";
	}
	[ICLLocationManagerDelegate_Proxy]
	public sealed class ICLLocationManagerDelegate_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// Here the protocol name is the bare CLLocationManagerDelegate. The class proxy above
		/// looks up the prefixed name instead.
		/// </summary>
		public override INativeObject CreateObject (IntPtr handle, bool owns) => new CLLocationManagerDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "CLLocationManagerDelegate";
	}
}
