/*
 * Maps AutomaticAssessmentConfiguration's native types to managed ones by two mechanisms. Most
 * entries are NSObjectProxyAttribute classes, which find an Objective-C class by name and wrap an
 * object handle in its managed type. The session delegate also has a ProtocolProxyAttribute entry,
 * which names the protocol and builds a wrapper that is passed an ownership flag. The classes keep
 * no state.
 */
using System;
using CoreFoundation;
using Foundation;
using ObjCRuntime;
using Metal;
using CoreGraphics;
using Vision;
using Speech;
using ImageIO;
using AVFoundation;
using StoreKit;
using System.Runtime.Versioning;
namespace AutomaticAssessmentConfiguration {
	/// <summary>
	/// Each class proxy here pairs a Class.GetHandle literal with a constructor of the same name
	/// and sets created to false before returning.
	/// </summary>
	[AEAssessmentApplication_Proxy]
	public sealed class AEAssessmentApplication_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AEAssessmentApplication (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AEAssessmentApplication");
		}
	}
	[AEAssessmentBinaryExecutable_Proxy]
	public sealed class AEAssessmentBinaryExecutable_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AEAssessmentBinaryExecutable (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AEAssessmentBinaryExecutable");
		}
	}
	[AEAssessmentBinaryExecutableConfiguration_Proxy]
	public sealed class AEAssessmentBinaryExecutableConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AEAssessmentBinaryExecutableConfiguration (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AEAssessmentBinaryExecutableConfiguration");
		}
	}
	[AEAssessmentConfiguration_Proxy]
	public sealed class AEAssessmentConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AEAssessmentConfiguration (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AEAssessmentConfiguration");
		}
	}
	[AEAssessmentParticipantConfiguration_Proxy]
	public sealed class AEAssessmentParticipantConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AEAssessmentParticipantConfiguration (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AEAssessmentParticipantConfiguration");
		}
	}
	[AEAssessmentSession_Proxy]
	public sealed class AEAssessmentSession_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AEAssessmentSession (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AEAssessmentSession");
		}
	}
	/// <summary>
	/// This delegate proxy builds the managed AEAssessmentSessionDelegate but looks up a prefixed
	/// class name rather than the bare one, so the literal has to stay exactly as registered.
	/// </summary>
	[AEAssessmentSessionDelegate_Proxy]
	public sealed class AEAssessmentSessionDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AEAssessmentSessionDelegate (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("Microsoft_MacCatalyst__AutomaticAssessmentConfiguration_AEAssessmentSessionDelegate");
		}
	}
	/// <summary>
	/// Covers the same delegate from the protocol side: it returns the bare name
	/// AEAssessmentSessionDelegate and builds AEAssessmentSessionDelegateWrapper, which is a
	/// different type from the one the class proxy above constructs.
	/// </summary>
	[IAEAssessmentSessionDelegate_Proxy]
	public sealed class IAEAssessmentSessionDelegate_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			// Passes owns through unchanged, so ownership of the handle is decided by the caller,
			// not by this proxy.
			return new AEAssessmentSessionDelegateWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "AEAssessmentSessionDelegate";
		}
	}
}
