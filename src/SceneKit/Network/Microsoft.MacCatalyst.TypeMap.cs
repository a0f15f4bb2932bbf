/*
 * Defines one sealed class per native-object type, and each turns an IntPtr and a bool into a new
 * instance of that type. Every class derives from ObjCRuntime.INativeObjectProxyAttribute and has
 * an empty public parameterless constructor. Each overrides CreateObject to call the target's
 * (IntPtr, bool) constructor, passing both arguments unchanged and in order. Each class also
 * applies itself as an attribute, so reading a class's custom attributes yields an instance of
 * that same class. The classes share no state and need no call order, and every CreateObject call
 * returns a newly constructed object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace Network {
	/// <summary>
	/// The class applies itself as an attribute, which works because it has an accessible
	/// parameterless constructor, so GetCustomAttributes on this type returns an
	/// NWMulticastGroup_Proxy instance.
	/// </summary>
	[NWMulticastGroup_Proxy]
	public sealed class NWMulticastGroup_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWMulticastGroup_Proxy ()
		{
		}

		/// <summary>
		/// Returns the new NWMulticastGroup typed only as INativeObject, so callers must cast to
		/// reach its own members.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWMulticastGroup (af, ag);
	}
}

namespace Network {
	[NWMultiplexGroup_Proxy]
	public sealed class NWMultiplexGroup_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The bracketed self-attribute above calls this empty constructor, so giving it required
		/// parameters would stop that attribute from compiling.
		/// </summary>
		public NWMultiplexGroup_Proxy ()
		{
		}

		/// <summary>
		/// No check is made on the IntPtr, so a zero value reaches the NWMultiplexGroup constructor
		/// as is.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWMultiplexGroup (af, ag);
	}
}

namespace Network {
	[NWParameters_Proxy]
	public sealed class NWParameters_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWParameters_Proxy ()
		{
		}

		/// <summary>
		/// Each call allocates a new NWParameters and nothing is cached, so two calls with the same
		/// IntPtr give two distinct objects.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWParameters (af, ag);
	}
}

namespace Network {
	[NWPath_Proxy]
	public sealed class NWPath_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWPath_Proxy ()
		{
		}

		/// <summary>
		/// Example: CreateObject(new IntPtr(16), true) runs new NWPath(new IntPtr(16), true) and
		/// returns that NWPath.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWPath (af, ag);
	}
}

namespace Network {
	/// <summary>
	/// Because the class is sealed, this CreateObject override is final for the type and always
	/// builds an NWPathMonitor.
	/// </summary>
	[NWPathMonitor_Proxy]
	public sealed class NWPathMonitor_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWPathMonitor_Proxy ()
		{
		}

		/// <summary>
		/// There is no try block, so any exception from the NWPathMonitor constructor propagates
		/// straight to the caller.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWPathMonitor (af, ag);
	}
}

namespace Network {
	[NWPrivacyContext_Proxy]
	public sealed class NWPrivacyContext_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWPrivacyContext_Proxy ()
		{
		}

		/// <summary>
		/// This line compiles only while NWPrivacyContext has an accessible (IntPtr, bool)
		/// constructor and converts to INativeObject.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWPrivacyContext (af, ag);
	}
}

namespace Network {
	/// <summary>
	/// The global:: prefix resolves ObjCRuntime from the root namespace, so a nested namespace or
	/// type of that name cannot redirect the base type.
	/// </summary>
	[NWProtocolDefinition_Proxy]
	public sealed class NWProtocolDefinition_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolDefinition_Proxy ()
		{
		}

		/// <summary>
		/// The unqualified NWProtocolDefinition name is looked up in the enclosing Network
		/// namespace first, then in the file's using directives.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolDefinition (af, ag);
	}
}

namespace Network {
	[NWProtocolIPOptions_Proxy]
	public sealed class NWProtocolIPOptions_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolIPOptions_Proxy ()
		{
		}

		/// <summary>
		/// The bool is neither inverted nor defaulted, so NWProtocolIPOptions receives exactly the
		/// flag the caller supplied.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolIPOptions (af, ag);
	}
}

namespace Network {
	/// <summary>
	/// The class holds no fields, so any two NWProtocolMetadata_Proxy instances behave identically.
	/// </summary>
	[NWProtocolMetadata_Proxy]
	public sealed class NWProtocolMetadata_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolMetadata_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolMetadata (af, ag);
	}
}

namespace Network {
	[NWProtocolOptions_Proxy]
	public sealed class NWProtocolOptions_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolOptions_Proxy ()
		{
		}

		/// <summary>
		/// The static type is INativeObject, but the runtime type is exactly NWProtocolOptions
		/// because new names that type directly.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolOptions (af, ag);
	}
}

namespace Network {
	/// <summary>
	/// The attribute names its own class, so the attributes of NWProtocolQuicOptions_Proxy yield an
	/// object that can build NWProtocolQuicOptions.
	/// </summary>
	[NWProtocolQuicOptions_Proxy]
	public sealed class NWProtocolQuicOptions_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolQuicOptions_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolQuicOptions (af, ag);
	}
}

namespace Network {
	[NWProtocolStack_Proxy]
	public sealed class NWProtocolStack_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolStack_Proxy ()
		{
		}

		/// <summary>
		/// CreateObject(IntPtr.Zero, false) still calls the NWProtocolStack constructor with those
		/// values, because nothing returns early for a zero pointer.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolStack (af, ag);
	}
}

namespace Network {
	[NWProtocolTcpOptions_Proxy]
	public sealed class NWProtocolTcpOptions_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The constructor sets no state, so an instance can call CreateObject as soon as it
		/// exists.
		/// </summary>
		public NWProtocolTcpOptions_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolTcpOptions (af, ag);
	}
}

namespace Network {
	[NWProtocolTlsOptions_Proxy]
	public sealed class NWProtocolTlsOptions_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolTlsOptions_Proxy ()
		{
		}

		/// <summary>
		/// The method reads and writes no fields, so concurrent calls share nothing within this
		/// class.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolTlsOptions (af, ag);
	}
}

namespace Network {
	[NWProtocolUdpOptions_Proxy]
	public sealed class NWProtocolUdpOptions_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProtocolUdpOptions_Proxy ()
		{
		}

		/// <summary>
		/// Only the type after new differs from one proxy to the next; the rest of the pattern is
		/// the same throughout.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProtocolUdpOptions (af, ag);
	}
}

namespace Network {
	[NWProxyConfig_Proxy]
	public sealed class NWProxyConfig_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWProxyConfig_Proxy ()
		{
		}

		/// <summary>
		/// To map another type, copy this class, rename the class and its self-attribute together,
		/// and change only the target after new.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWProxyConfig (af, ag);
	}
}

namespace Network {
	/// <summary>
	/// The class name and the bracketed attribute name must change together, or the attribute
	/// refers to another type or fails to compile.
	/// </summary>
	[NWQuicMetadata_Proxy]
	public sealed class NWQuicMetadata_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWQuicMetadata_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWQuicMetadata (af, ag);
	}
}

namespace Network {
	[NWRelayHop_Proxy]
	public sealed class NWRelayHop_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWRelayHop_Proxy ()
		{
		}

		/// <summary>
		/// The NWRelayHop is returned without wrapping, so the caller receives the very object the
		/// constructor made.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWRelayHop (af, ag);
	}
}

namespace Network {
	[NWResolutionReport_Proxy]
	public sealed class NWResolutionReport_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWResolutionReport_Proxy ()
		{
		}

		/// <summary>
		/// CreateObject neither reads nor stores the bool; it only hands the value to
		/// NWResolutionReport.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWResolutionReport (af, ag);
	}
}

namespace Network {
	[NWResolverConfig_Proxy]
	public sealed class NWResolverConfig_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The constructor is public, so code outside the assembly can also create this proxy with
		/// new.
		/// </summary>
		public NWResolverConfig_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWResolverConfig (af, ag);
	}
}

namespace Network {
	[NWTcpMetadata_Proxy]
	public sealed class NWTcpMetadata_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWTcpMetadata_Proxy ()
		{
		}

		/// <summary>
		/// For p = new IntPtr(32) and b = true, the NWTcpMetadata constructor receives exactly
		/// those two values.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWTcpMetadata (af, ag);
	}
}

namespace Network {
	/// <summary>
	/// Like its siblings this class is sealed, parameterless and field-free, and it differs from
	/// them only in building NWTlsMetadata.
	/// </summary>
	[NWTlsMetadata_Proxy]
	public sealed class NWTlsMetadata_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWTlsMetadata_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWTlsMetadata (af, ag);
	}
}

namespace Network {
	[NWTxtRecord_Proxy]
	public sealed class NWTxtRecord_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWTxtRecord_Proxy ()
		{
		}

		/// <summary>
		/// A null result cannot occur here, because the new expression either yields an NWTxtRecord
		/// or throws.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWTxtRecord (af, ag);
	}
}

namespace Network {
	[NWUdpMetadata_Proxy]
	public sealed class NWUdpMetadata_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWUdpMetadata_Proxy ()
		{
		}

		/// <summary>
		/// Callers holding only an INativeObjectProxyAttribute reference reach this body through
		/// virtual dispatch.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWUdpMetadata (af, ag);
	}
}

namespace Network {
	[NWWebSocketMetadata_Proxy]
	public sealed class NWWebSocketMetadata_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWWebSocketMetadata_Proxy ()
		{
		}

		/// <summary>
		/// The single new expression is the whole method, with no validation or fallback around
		/// building NWWebSocketMetadata.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWWebSocketMetadata (af, ag);
	}
}

namespace Network {
	[NWWebSocketOptions_Proxy]
	public sealed class NWWebSocketOptions_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWWebSocketOptions_Proxy ()
		{
		}

		/// <summary>
		/// CreateObject never reads through the pointer; it only passes the value on to
		/// NWWebSocketOptions.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWWebSocketOptions (af, ag);
	}
}

namespace Network {
	[NWWebSocketRequest_Proxy]
	public sealed class NWWebSocketRequest_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWWebSocketRequest_Proxy ()
		{
		}

		/// <summary>
		/// As in the other Network proxies, the pointer goes first and the flag second, and
		/// NWWebSocketRequest receives both unchanged.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWWebSocketRequest (af, ag);
	}
}

namespace Network {
	/// <summary>
	/// This is the last Network proxy, and it marks itself with its own attribute and builds only
	/// NWWebSocketResponse.
	/// </summary>
	[NWWebSocketResponse_Proxy]
	public sealed class NWWebSocketResponse_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWWebSocketResponse_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWWebSocketResponse (af, ag);
	}
}

namespace NetworkExtension {
	[NEAppPushDelegateWrapper_Proxy]
	public sealed class NEAppPushDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NEAppPushDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// In the NetworkExtension namespace, NEAppPushDelegateWrapper is looked up in that
		/// namespace first, then in the using directives.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NEAppPushDelegateWrapper (af, ag);
	}
}

namespace NetworkExtension {
	[NWTcpConnectionAuthenticationDelegateWrapper_Proxy]
	public sealed class NWTcpConnectionAuthenticationDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public NWTcpConnectionAuthenticationDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Network is not imported here, so this NW-prefixed target must be found in
		/// NetworkExtension or among the using directives.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new NWTcpConnectionAuthenticationDelegateWrapper (af, ag);
	}
}

namespace ObjCRuntime {
	[Class_Proxy]
	public sealed class Class_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public Class_Proxy ()
		{
		}

		/// <summary>
		/// Inside ObjCRuntime, Class resolves to that namespace's own type ahead of anything the
		/// using directives bring in.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new Class (af, ag);
	}
}

namespace ObjCRuntime {
	[Protocol_Proxy]
	public sealed class Protocol_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public Protocol_Proxy ()
		{
		}

		/// <summary>
		/// Protocol is likewise found in ObjCRuntime before the using directives are consulted, so
		/// same-named imported types do not take its place.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new Protocol (af, ag);
	}
}

namespace ObjCRuntime {
	[Selector_Proxy]
	public sealed class Selector_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public Selector_Proxy ()
		{
		}

		/// <summary>
		/// Example: CreateObject(new IntPtr(16), false) runs new Selector(new IntPtr(16), false)
		/// and returns it as INativeObject.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new Selector (af, ag);
	}
}

namespace OSLog {
	[OSLogEntryFromProcessWrapper_Proxy]
	public sealed class OSLogEntryFromProcessWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public OSLogEntryFromProcessWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Apart from name lookup, nothing here depends on OSLog; the body is the same single
		/// forwarding call.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new OSLogEntryFromProcessWrapper (af, ag);
	}
}

namespace OSLog {
	[OSLogEntryWithPayloadWrapper_Proxy]
	public sealed class OSLogEntryWithPayloadWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public OSLogEntryWithPayloadWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Each proxy names exactly one target, so the two OSLog types need separate classes even
		/// within one namespace.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new OSLogEntryWithPayloadWrapper (af, ag);
	}
}

namespace PassKit {
	[PKAddPassesViewControllerDelegateWrapper_Proxy]
	public sealed class PKAddPassesViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKAddPassesViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The class keeps no reference to the new PKAddPassesViewControllerDelegateWrapper, so
		/// keeping the result is up to the caller.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKAddPassesViewControllerDelegateWrapper (af, ag);
	}
}

namespace PassKit {
	[PKAddPaymentPassViewControllerDelegateWrapper_Proxy]
	public sealed class PKAddPaymentPassViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKAddPaymentPassViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// A false flag is forwarded as false, with no default applied before
		/// PKAddPaymentPassViewControllerDelegateWrapper receives it.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKAddPaymentPassViewControllerDelegateWrapper (af, ag);
	}
}

namespace PassKit {
	/// <summary>
	/// Because of the self-applied attribute, GetCustomAttributes on this class finds an instance
	/// of the same class, built through the parameterless constructor.
	/// </summary>
	[PKAddSecureElementPassViewControllerDelegateWrapper_Proxy]
	public sealed class PKAddSecureElementPassViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKAddSecureElementPassViewControllerDelegateWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKAddSecureElementPassViewControllerDelegateWrapper (af, ag);
	}
}

namespace PassKit {
	[PKIdentityDocumentDescriptorWrapper_Proxy]
	public sealed class PKIdentityDocumentDescriptorWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKIdentityDocumentDescriptorWrapper_Proxy ()
		{
		}

		/// <summary>
		/// CreateObject neither catches nor wraps exceptions, so an exception from the
		/// PKIdentityDocumentDescriptorWrapper constructor reaches the caller unchanged.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKIdentityDocumentDescriptorWrapper (af, ag);
	}
}

namespace PassKit {
	[PKIssuerProvisioningExtensionAuthorizationProvidingWrapper_Proxy]
	public sealed class PKIssuerProvisioningExtensionAuthorizationProvidingWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKIssuerProvisioningExtensionAuthorizationProvidingWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Reshaping the (IntPtr, bool) constructor of
		/// PKIssuerProvisioningExtensionAuthorizationProvidingWrapper means this line must change
		/// with it.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKIssuerProvisioningExtensionAuthorizationProvidingWrapper (af, ag);
	}
}

namespace PassKit {
	[PKPaymentAuthorizationControllerDelegateWrapper_Proxy]
	public sealed class PKPaymentAuthorizationControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKPaymentAuthorizationControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// This proxy and the next have similar names and differ only in target; this one builds
		/// PKPaymentAuthorizationControllerDelegateWrapper.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKPaymentAuthorizationControllerDelegateWrapper (af, ag);
	}
}

namespace PassKit {
	[PKPaymentAuthorizationViewControllerDelegateWrapper_Proxy]
	public sealed class PKPaymentAuthorizationViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The bracketed self-attribute calls this empty constructor with no arguments each time
		/// the attribute is instantiated.
		/// </summary>
		public PKPaymentAuthorizationViewControllerDelegateWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKPaymentAuthorizationViewControllerDelegateWrapper (af, ag);
	}
}

namespace PassKit {
	[PKPaymentInformationRequestHandlingWrapper_Proxy]
	public sealed class PKPaymentInformationRequestHandlingWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKPaymentInformationRequestHandlingWrapper_Proxy ()
		{
		}

		/// <summary>
		/// IntPtr.Zero is not filtered out, so PKPaymentInformationRequestHandlingWrapper receives
		/// it like any other value.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKPaymentInformationRequestHandlingWrapper (af, ag);
	}
}

namespace PassKit {
	[PKShareSecureElementPassViewControllerDelegateWrapper_Proxy]
	public sealed class PKShareSecureElementPassViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKShareSecureElementPassViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The returned object is never a subclass, because new names
		/// PKShareSecureElementPassViewControllerDelegateWrapper directly.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKShareSecureElementPassViewControllerDelegateWrapper (af, ag);
	}
}

namespace PassKit {
	[PKVehicleConnectionDelegateWrapper_Proxy]
	public sealed class PKVehicleConnectionDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKVehicleConnectionDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// This is the last PassKit proxy, and virtual dispatch through the base type lands here.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKVehicleConnectionDelegateWrapper (af, ag);
	}
}

namespace PdfKit {
	/// <summary>
	/// The name in brackets must match this class exactly, or the attribute names some other type.
	/// </summary>
	[PdfDocumentDelegateWrapper_Proxy]
	public sealed class PdfDocumentDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PdfDocumentDelegateWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PdfDocumentDelegateWrapper (af, ag);
	}
}

namespace PdfKit {
	[PdfPageOverlayViewProviderWrapper_Proxy]
	public sealed class PdfPageOverlayViewProviderWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PdfPageOverlayViewProviderWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Both values go to PdfPageOverlayViewProviderWrapper untouched, and the proxy adds no
		/// behavior around the construction.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PdfPageOverlayViewProviderWrapper (af, ag);
	}
}

namespace PdfKit {
	[PdfViewDelegateWrapper_Proxy]
	public sealed class PdfViewDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PdfViewDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Example: CreateObject(new IntPtr(64), true) yields a PdfViewDelegateWrapper built from
		/// those two values.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PdfViewDelegateWrapper (af, ag);
	}
}

namespace PencilKit {
	[PKCanvasViewDelegateWrapper_Proxy]
	public sealed class PKCanvasViewDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKCanvasViewDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Lookup starts in PencilKit and PassKit is not imported, so the shared PK prefix causes
		/// no clash here.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKCanvasViewDelegateWrapper (af, ag);
	}
}

namespace PencilKit {
	[PKToolPickerDelegateWrapper_Proxy]
	public sealed class PKToolPickerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKToolPickerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The proxy keeps nothing between calls, so reusing one instance gives the same results as
		/// creating many.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKToolPickerDelegateWrapper (af, ag);
	}
}

namespace PencilKit {
	/// <summary>
	/// This class mirrors the two PencilKit proxies above, and only the target,
	/// PKToolPickerObserverWrapper, changes.
	/// </summary>
	[PKToolPickerObserverWrapper_Proxy]
	public sealed class PKToolPickerObserverWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKToolPickerObserverWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKToolPickerObserverWrapper (af, ag);
	}
}

namespace Photos {
	[PHLivePhotoFrameWrapper_Proxy]
	public sealed class PHLivePhotoFrameWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHLivePhotoFrameWrapper_Proxy ()
		{
		}

		/// <summary>
		/// A cast of the result to PHLivePhotoFrameWrapper always succeeds for values returned by
		/// this method.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHLivePhotoFrameWrapper (af, ag);
	}
}

namespace Photos {
	[PHPhotoLibraryAvailabilityObserverWrapper_Proxy]
	public sealed class PHPhotoLibraryAvailabilityObserverWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHPhotoLibraryAvailabilityObserverWrapper_Proxy ()
		{
		}

		/// <summary>
		/// At most one object is created per call, and none if the
		/// PHPhotoLibraryAvailabilityObserverWrapper constructor throws.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHPhotoLibraryAvailabilityObserverWrapper (af, ag);
	}
}

namespace Photos {
	/// <summary>
	/// Together, the self-attribute and the public parameterless constructor let the attribute be
	/// built without any arguments.
	/// </summary>
	[PHPhotoLibraryChangeObserverWrapper_Proxy]
	public sealed class PHPhotoLibraryChangeObserverWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHPhotoLibraryChangeObserverWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHPhotoLibraryChangeObserverWrapper (af, ag);
	}
}

namespace Photos {
	[PHPhotoLibraryPersistentChangesObserverWrapper_Proxy]
	public sealed class PHPhotoLibraryPersistentChangesObserverWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHPhotoLibraryPersistentChangesObserverWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The IntPtr goes first and the bool second, matching the constructor
		/// PHPhotoLibraryPersistentChangesObserverWrapper must offer.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHPhotoLibraryPersistentChangesObserverWrapper (af, ag);
	}
}

namespace PhotosUI {
	[PHContentEditingControllerWrapper_Proxy]
	public sealed class PHContentEditingControllerWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHContentEditingControllerWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Nothing is cached or checked, so each call constructs a new
		/// PHContentEditingControllerWrapper from whatever values it receives.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHContentEditingControllerWrapper (af, ag);
	}
}

namespace PhotosUI {
	[PHLivePhotoViewDelegateWrapper_Proxy]
	public sealed class PHLivePhotoViewDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHLivePhotoViewDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Example: with new IntPtr(8) and false, the PHLivePhotoViewDelegateWrapper constructor
		/// receives those values.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHLivePhotoViewDelegateWrapper (af, ag);
	}
}

namespace PhotosUI {
	/// <summary>
	/// Because the class is sealed, no subclass can change which type CreateObject returns.
	/// </summary>
	[PHPickerViewControllerDelegateWrapper_Proxy]
	public sealed class PHPickerViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHPickerViewControllerDelegateWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHPickerViewControllerDelegateWrapper (af, ag);
	}
}

namespace PhotosUI {
	[PHSharedAlbumCreationViewControllerDelegateWrapper_Proxy]
	public sealed class PHSharedAlbumCreationViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHSharedAlbumCreationViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Three PHSharedAlbum proxies follow one another, so each must name its own target, and
		/// this one names the Creation type.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHSharedAlbumCreationViewControllerDelegateWrapper (af, ag);
	}
}

namespace PhotosUI {
	[PHSharedAlbumCustomizationViewControllerDelegateWrapper_Proxy]
	public sealed class PHSharedAlbumCustomizationViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHSharedAlbumCustomizationViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Copying a neighbouring line here would still compile but build a different type, so
		/// check the target name when editing.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHSharedAlbumCustomizationViewControllerDelegateWrapper (af, ag);
	}
}

namespace PhotosUI {
	[PHSharedAlbumPostingViewControllerDelegateWrapper_Proxy]
	public sealed class PHSharedAlbumPostingViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PHSharedAlbumPostingViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// This is the last PhotosUI proxy, and PHSharedAlbumPostingViewControllerDelegateWrapper
		/// receives the pointer and flag as passed.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PHSharedAlbumPostingViewControllerDelegateWrapper (af, ag);
	}
}

namespace PushKit {
	[PKPushRegistryDelegateWrapper_Proxy]
	public sealed class PKPushRegistryDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public PKPushRegistryDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// PushKit's only proxy; neither PassKit nor PencilKit is imported, so the name resolves
		/// from PushKit or the using directives.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new PKPushRegistryDelegateWrapper (af, ag);
	}
}

namespace QuickLook {
	[QLPreviewControllerDataSourceWrapper_Proxy]
	public sealed class QLPreviewControllerDataSourceWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public QLPreviewControllerDataSourceWrapper_Proxy ()
		{
		}

		/// <summary>
		/// object.ReferenceEquals on the results of two calls is false even when the arguments are
		/// equal.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new QLPreviewControllerDataSourceWrapper (af, ag);
	}
}

namespace QuickLook {
	/// <summary>
	/// The class marks itself with its own attribute, so an instance can be obtained from its
	/// custom attributes.
	/// </summary>
	[QLPreviewControllerDelegateWrapper_Proxy]
	public sealed class QLPreviewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public QLPreviewControllerDelegateWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new QLPreviewControllerDelegateWrapper (af, ag);
	}
}

namespace QuickLook {
	[QLPreviewingControllerWrapper_Proxy]
	public sealed class QLPreviewingControllerWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public QLPreviewingControllerWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The bool and pointer are not validated before QLPreviewingControllerWrapper is
		/// constructed.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new QLPreviewingControllerWrapper (af, ag);
	}
}

namespace QuickLook {
	[QLPreviewItemWrapper_Proxy]
	public sealed class QLPreviewItemWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public QLPreviewItemWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Every proxy returns INativeObject, which lets callers treat QLPreviewItemWrapper and the
		/// other targets uniformly.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new QLPreviewItemWrapper (af, ag);
	}
}

namespace ReplayKit {
	[RPBroadcastActivityViewControllerDelegateWrapper_Proxy]
	public sealed class RPBroadcastActivityViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public RPBroadcastActivityViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// With new IntPtr(24) and true, those exact values reach
		/// RPBroadcastActivityViewControllerDelegateWrapper.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new RPBroadcastActivityViewControllerDelegateWrapper (af, ag);
	}
}

namespace ReplayKit {
	[RPBroadcastControllerDelegateWrapper_Proxy]
	public sealed class RPBroadcastControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The constructor does no work; it is what the bracketed self-attribute calls, and it
		/// allows direct creation with new.
		/// </summary>
		public RPBroadcastControllerDelegateWrapper_Proxy ()
		{
		}

		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new RPBroadcastControllerDelegateWrapper (af, ag);
	}
}

namespace ReplayKit {
	[RPPreviewViewControllerDelegateWrapper_Proxy]
	public sealed class RPPreviewViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public RPPreviewViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Exceptions from the constructor are not caught, so callers see them directly.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new RPPreviewViewControllerDelegateWrapper (af, ag);
	}
}

namespace ReplayKit {
	[RPScreenRecorderDelegateWrapper_Proxy]
	public sealed class RPScreenRecorderDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public RPScreenRecorderDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// This is the last ReplayKit proxy, and nothing further is done to
		/// RPScreenRecorderDelegateWrapper after it is constructed.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new RPScreenRecorderDelegateWrapper (af, ag);
	}
}

namespace SafariServices {
	[SFAddToHomeScreenActivityItemWrapper_Proxy]
	public sealed class SFAddToHomeScreenActivityItemWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public SFAddToHomeScreenActivityItemWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The using directives matter here only if SFAddToHomeScreenActivityItemWrapper is not
		/// found in SafariServices first.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new SFAddToHomeScreenActivityItemWrapper (af, ag);
	}
}

namespace SafariServices {
	[SFSafariViewControllerDelegateWrapper_Proxy]
	public sealed class SFSafariViewControllerDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public SFSafariViewControllerDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The class keeps no state, so calls need no coordination inside it.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new SFSafariViewControllerDelegateWrapper (af, ag);
	}
}

namespace SafetyKit {
	[SACrashDetectionDelegateWrapper_Proxy]
	public sealed class SACrashDetectionDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public SACrashDetectionDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// Example: CreateObject(IntPtr.Zero, true) calls new
		/// SACrashDetectionDelegateWrapper(IntPtr.Zero, true), and the constructor alone decides
		/// what a zero value leads to.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new SACrashDetectionDelegateWrapper (af, ag);
	}
}

namespace SafetyKit {
	[SAEmergencyResponseDelegateWrapper_Proxy]
	public sealed class SAEmergencyResponseDelegateWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public SAEmergencyResponseDelegateWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The caller's flag goes straight to SAEmergencyResponseDelegateWrapper, with no branch on
		/// its value.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new SAEmergencyResponseDelegateWrapper (af, ag);
	}
}

namespace SceneKit {
	[SCNActionableWrapper_Proxy]
	public sealed class SCNActionableWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public SCNActionableWrapper_Proxy ()
		{
		}

		/// <summary>
		/// The SceneKit namespace block changes only where SCNActionableWrapper is looked up.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new SCNActionableWrapper (af, ag);
	}
}

namespace SceneKit {
	[SCNAnimatableWrapper_Proxy]
	public sealed class SCNAnimatableWrapper_Proxy : global::ObjCRuntime.INativeObjectProxyAttribute {
		public SCNAnimatableWrapper_Proxy ()
		{
		}

		/// <summary>
		/// In this last proxy, SCNAnimatableWrapper, like every other target, must have an
		/// accessible (IntPtr, bool) constructor and convert to INativeObject.
		/// </summary>
		public override global::ObjCRuntime.INativeObject CreateObject (IntPtr af, bool ag) => new SCNAnimatableWrapper (af, ag);
	}
}
