/*
 * Maps Objective-C protocols from AuthenticationServices to managed wrapper types, with one sealed
 * class for each protocol, each deriving from ProtocolProxyAttribute. Instead of looking up a
 * class handle, each one reports its protocol's name through GetProtocolName. CreateObject builds
 * a matching Wrapper instance from a native handle and an ownership flag. Unlike the class
 * proxies, these take the owns argument and pass it on unchanged, so the caller, not the proxy,
 * decides whether the wrapper takes ownership of the handle.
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
namespace AuthenticationServices {
	[IASAuthorizationPublicKeyCredentialRegistrationRequest_Proxy]
	public sealed class IASAuthorizationPublicKeyCredentialRegistrationRequest_Proxy : ProtocolProxyAttribute {
		/// <summary>
		/// Returns a new ASAuthorizationPublicKeyCredentialRegistrationRequestWrapper for the
		/// handle, passing owns through exactly as received. No check is made on the handle, and a
		/// new wrapper is made on every call.
		/// </summary>
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASAuthorizationPublicKeyCredentialRegistrationRequestWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASAuthorizationPublicKeyCredentialRegistrationRequest";
		}
	}
	/// <summary>
	/// The web-browser entries that follow come in platform and security-key pairs of assertion
	/// request, provider and registration request, and each pair maps its own protocol name to its
	/// own wrapper type.
	/// </summary>
	[IASAuthorizationWebBrowserPlatformPublicKeyCredentialAssertionRequest_Proxy]
	public sealed class IASAuthorizationWebBrowserPlatformPublicKeyCredentialAssertionRequest_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASAuthorizationWebBrowserPlatformPublicKeyCredentialAssertionRequestWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASAuthorizationWebBrowserPlatformPublicKeyCredentialAssertionRequest";
		}
	}
	[IASAuthorizationWebBrowserPlatformPublicKeyCredentialProvider_Proxy]
	public sealed class IASAuthorizationWebBrowserPlatformPublicKeyCredentialProvider_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASAuthorizationWebBrowserPlatformPublicKeyCredentialProviderWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASAuthorizationWebBrowserPlatformPublicKeyCredentialProvider";
		}
	}
	[IASAuthorizationWebBrowserPlatformPublicKeyCredentialRegistrationRequest_Proxy]
	public sealed class IASAuthorizationWebBrowserPlatformPublicKeyCredentialRegistrationRequest_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASAuthorizationWebBrowserPlatformPublicKeyCredentialRegistrationRequestWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASAuthorizationWebBrowserPlatformPublicKeyCredentialRegistrationRequest";
		}
	}
	[IASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialAssertionRequest_Proxy]
	public sealed class IASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialAssertionRequest_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialAssertionRequestWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialAssertionRequest";
		}
	}
	[IASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialProvider_Proxy]
	public sealed class IASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialProvider_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialProviderWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialProvider";
		}
	}
	[IASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialRegistrationRequest_Proxy]
	public sealed class IASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialRegistrationRequest_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialRegistrationRequestWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASAuthorizationWebBrowserSecurityKeyPublicKeyCredentialRegistrationRequest";
		}
	}
	[IASCredentialIdentity_Proxy]
	public sealed class IASCredentialIdentity_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASCredentialIdentityWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASCredentialIdentity";
		}
	}
	[IASCredentialRequest_Proxy]
	public sealed class IASCredentialRequest_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASCredentialRequestWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASCredentialRequest";
		}
	}
	[IASPublicKeyCredential_Proxy]
	public sealed class IASPublicKeyCredential_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASPublicKeyCredentialWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASPublicKeyCredential";
		}
	}
	/// <summary>
	/// The presentation context provider keeps the same form: the returned name and the wrapper
	/// type share the stem ASWebAuthenticationPresentationContextProviding.
	/// </summary>
	[IASWebAuthenticationPresentationContextProviding_Proxy]
	public sealed class IASWebAuthenticationPresentationContextProviding_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			return new ASWebAuthenticationPresentationContextProvidingWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			return "ASWebAuthenticationPresentationContextProviding";
		}
	}
	[IASWebAuthenticationSessionRequestDelegate_Proxy]
	public sealed class IASWebAuthenticationSessionRequestDelegate_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns){
			// Like every CreateObject in this file, this forwards both arguments directly to the
			// wrapper constructor and keeps no reference to the result.
			return new ASWebAuthenticationSessionRequestDelegateWrapper (handle, owns);
		}
		public override string GetProtocolName() {
			// Returns the delegate protocol's bare name, unlike the delegate class proxies, which
			// look up prefixed class names.
			return "ASWebAuthenticationSessionRequestDelegate";
		}
	}
}
