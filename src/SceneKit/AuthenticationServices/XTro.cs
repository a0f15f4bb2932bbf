/*
 * Connects Objective-C classes and protocols of the AuthenticationServices framework to managed
 * types through small sealed attribute classes, each applied to itself. The NSObjectProxyAttribute
 * subclasses do two jobs. GetClassHandle looks up a native class by a fixed name string and sets
 * its ref flag to false first. CreateObject wraps a raw pointer in a new instance of the matching
 * managed class. The ProtocolProxyAttribute subclasses return a protocol name from
 * GetProtocolName, and CreateObject builds a matching Wrapper object from a pointer plus a flag
 * passed straight through. No class has fields, so the methods can be called in any order and any
 * number of times, and each CreateObject call makes a new managed object.
 */
using System;

using Foundation;
using ObjCRuntime;
using UIKit;

/* AuthenticationServices_ASAuthorizationPublicKeyCredentialPrfRegistrationInput */
namespace AuthenticationServices {
	/// <summary>
	/// Applying the attribute to its own class ties the proxy type to
	/// ASAuthorizationPublicKeyCredentialPrfRegistrationInput. The class is sealed and has no
	/// fields, so any two instances behave identically.
	/// </summary>
	[ASAuthorizationPublicKeyCredentialPrfRegistrationInput_Proxy]
	public sealed class ASAuthorizationPublicKeyCredentialPrfRegistrationInput_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// A public parameterless constructor is required because the type is used as an attribute
		/// with no arguments, as on the line above; removing it would break that usage.
		/// </summary>
		public ASAuthorizationPublicKeyCredentialPrfRegistrationInput_Proxy ()
		{
		}

		/// <summary>
		/// No check is made on the pointer before wrapping, so a zero value is passed on unchanged
		/// to the managed constructor.
		/// </summary>
		public override NSObject CreateObject (nint af)
		{
			// The nint is cast to NativeHandle to fit the managed type's handle constructor. A
			// pointer value such as 0x1000 becomes a NativeHandle of 0x1000, and the new object
			// wraps that same address.
			return new ASAuthorizationPublicKeyCredentialPrfRegistrationInput ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			// The ref flag is cleared before the lookup, so a caller reading it after the call
			// sees false, whatever value it passed in.
			af = false;
			// The native name spells PRF in capitals while the managed type spells Prf.
			// Objective-C class lookup compares names exactly, so this string, not the C# name,
			// decides which native class is found; it must not be derived from the managed name.
			return (nint) Class.GetHandle ("ASAuthorizationPublicKeyCredentialPRFRegistrationInput");
		}
	}
}
/* AuthenticationServices_ASAuthorizationPublicKeyCredentialPrfRegistrationOutput */
namespace AuthenticationServices {
	/// <summary>
	/// Pairs the output counterpart of the PRF registration types with its proxy; the shape matches
	/// the input proxy above.
	/// </summary>
	[ASAuthorizationPublicKeyCredentialPrfRegistrationOutput_Proxy]
	public sealed class ASAuthorizationPublicKeyCredentialPrfRegistrationOutput_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationPublicKeyCredentialPrfRegistrationOutput_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds a fresh wrapper on every call; two calls with the same pointer give two
			// distinct managed objects.
			return new ASAuthorizationPublicKeyCredentialPrfRegistrationOutput ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// As with the input type, the native name uses PRF in capitals, so this literal
			// differs from the managed class name by letter case only.
			return (nint) Class.GetHandle ("ASAuthorizationPublicKeyCredentialPRFRegistrationOutput");
		}
	}
}
/* AuthenticationServices_ASAuthorizationRequest */
namespace AuthenticationServices {
	/// <summary>
	/// From here on, the looked-up native name equals the managed class name character for
	/// character, until the session request delegate further down.
	/// </summary>
	[ASAuthorizationRequest_Proxy]
	public sealed class ASAuthorizationRequest_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Returns the base framework request type; the static return type is NSObject, so
			// callers must cast to reach members specific to ASAuthorizationRequest.
			return new ASAuthorizationRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			// Assigned on every path, which C# requires before returning from a method with a ref
			// parameter it sets; here it is always false.
			af = false;
			// Class.GetHandle returns a NativeHandle, and the cast converts it back to nint to
			// match the overridden return type.
			return (nint) Class.GetHandle ("ASAuthorizationRequest");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSecurityKeyPublicKeyCredentialAssertion */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the security-key assertion result type, one of the four security-key classes
	/// handled in sequence here: assertion, assertion request, descriptor, provider, then
	/// registration and registration request.
	/// </summary>
	[ASAuthorizationSecurityKeyPublicKeyCredentialAssertion_Proxy]
	public sealed class ASAuthorizationSecurityKeyPublicKeyCredentialAssertion_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSecurityKeyPublicKeyCredentialAssertion_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// The handle is not retained or released here; whatever ownership rules apply are
			// those of the managed constructor being called.
			return new ASAuthorizationSecurityKeyPublicKeyCredentialAssertion ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// The lookup string is a literal, so renaming the managed class leaves this lookup
			// unchanged.
			return (nint) Class.GetHandle ("ASAuthorizationSecurityKeyPublicKeyCredentialAssertion");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSecurityKeyPublicKeyCredentialAssertionRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the request type that produces security-key assertions; its shape matches every
	/// other NSObject proxy in this namespace.
	/// </summary>
	[ASAuthorizationSecurityKeyPublicKeyCredentialAssertionRequest_Proxy]
	public sealed class ASAuthorizationSecurityKeyPublicKeyCredentialAssertionRequest_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSecurityKeyPublicKeyCredentialAssertionRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// The object handed back is typed as NSObject even though its runtime type is the
			// assertion request class.
			return new ASAuthorizationSecurityKeyPublicKeyCredentialAssertionRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASAuthorizationSecurityKeyPublicKeyCredentialAssertionRequest");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSecurityKeyPublicKeyCredentialDescriptor */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the security-key credential descriptor class.
	/// </summary>
	[ASAuthorizationSecurityKeyPublicKeyCredentialDescriptor_Proxy]
	public sealed class ASAuthorizationSecurityKeyPublicKeyCredentialDescriptor_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSecurityKeyPublicKeyCredentialDescriptor_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Only the constructor taking a NativeHandle is used, so the managed descriptor type
			// must keep that constructor for this line to compile.
			return new ASAuthorizationSecurityKeyPublicKeyCredentialDescriptor ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// The flag is always false and the name is fixed, so the result depends only on which
			// native classes are registered when the call runs.
			return (nint) Class.GetHandle ("ASAuthorizationSecurityKeyPublicKeyCredentialDescriptor");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSecurityKeyPublicKeyCredentialProvider */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the security-key credential provider class.
	/// </summary>
	[ASAuthorizationSecurityKeyPublicKeyCredentialProvider_Proxy]
	public sealed class ASAuthorizationSecurityKeyPublicKeyCredentialProvider_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSecurityKeyPublicKeyCredentialProvider_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Each call allocates a new provider wrapper around the given pointer; no cache is
			// kept here.
			return new ASAuthorizationSecurityKeyPublicKeyCredentialProvider ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASAuthorizationSecurityKeyPublicKeyCredentialProvider");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSecurityKeyPublicKeyCredentialRegistration */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the security-key registration result class.
	/// </summary>
	[ASAuthorizationSecurityKeyPublicKeyCredentialRegistration_Proxy]
	public sealed class ASAuthorizationSecurityKeyPublicKeyCredentialRegistration_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSecurityKeyPublicKeyCredentialRegistration_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// The same pointer-to-wrapper conversion as the other proxies; only the constructed
			// type changes.
			return new ASAuthorizationSecurityKeyPublicKeyCredentialRegistration ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASAuthorizationSecurityKeyPublicKeyCredentialRegistration");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSecurityKeyPublicKeyCredentialRegistrationRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the security-key registration request class.
	/// </summary>
	[ASAuthorizationSecurityKeyPublicKeyCredentialRegistrationRequest_Proxy]
	public sealed class ASAuthorizationSecurityKeyPublicKeyCredentialRegistrationRequest_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSecurityKeyPublicKeyCredentialRegistrationRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Returns the new request wrapper; a caller wanting the specific type has to downcast
			// the NSObject result.
			return new ASAuthorizationSecurityKeyPublicKeyCredentialRegistrationRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASAuthorizationSecurityKeyPublicKeyCredentialRegistrationRequest");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSingleSignOnCredential */
namespace AuthenticationServices {
	/// <summary>
	/// The single sign-on group starts here: credential, provider and request, each with its own
	/// proxy.
	/// </summary>
	[ASAuthorizationSingleSignOnCredential_Proxy]
	public sealed class ASAuthorizationSingleSignOnCredential_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSingleSignOnCredential_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as a single sign-on credential.
			return new ASAuthorizationSingleSignOnCredential ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// The lookup name and the managed type name match exactly for this class.
			return (nint) Class.GetHandle ("ASAuthorizationSingleSignOnCredential");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSingleSignOnProvider */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the single sign-on provider class.
	/// </summary>
	[ASAuthorizationSingleSignOnProvider_Proxy]
	public sealed class ASAuthorizationSingleSignOnProvider_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSingleSignOnProvider_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Constructs the managed provider from the cast handle; nothing else is done with the
			// pointer.
			return new ASAuthorizationSingleSignOnProvider ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASAuthorizationSingleSignOnProvider");
		}
	}
}
/* AuthenticationServices_ASAuthorizationSingleSignOnRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the single sign-on request class.
	/// </summary>
	[ASAuthorizationSingleSignOnRequest_Proxy]
	public sealed class ASAuthorizationSingleSignOnRequest_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationSingleSignOnRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Yields a new single sign-on request wrapper for each call.
			return new ASAuthorizationSingleSignOnRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASAuthorizationSingleSignOnRequest");
		}
	}
}
/* AuthenticationServices_ASAuthorizationWebBrowserPlatformPublicKeyCredential */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the web browser platform public key credential class.
	/// </summary>
	[ASAuthorizationWebBrowserPlatformPublicKeyCredential_Proxy]
	public sealed class ASAuthorizationWebBrowserPlatformPublicKeyCredential_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationWebBrowserPlatformPublicKeyCredential_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the given pointer in the managed credential type.
			return new ASAuthorizationWebBrowserPlatformPublicKeyCredential ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASAuthorizationWebBrowserPlatformPublicKeyCredential");
		}
	}
}
/* AuthenticationServices_ASAuthorizationWebBrowserPublicKeyCredentialManager */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the web browser credential manager class.
	/// </summary>
	[ASAuthorizationWebBrowserPublicKeyCredentialManager_Proxy]
	public sealed class ASAuthorizationWebBrowserPublicKeyCredentialManager_Proxy : NSObjectProxyAttribute {
		public ASAuthorizationWebBrowserPublicKeyCredentialManager_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// A new manager wrapper is created for each call, even for a pointer seen before.
			return new ASAuthorizationWebBrowserPublicKeyCredentialManager ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// The literal must keep the exact native spelling; any change in case or characters
			// would look up a different name.
			return (nint) Class.GetHandle ("ASAuthorizationWebBrowserPublicKeyCredentialManager");
		}
	}
}
/* AuthenticationServices_ASCredentialIdentityStore */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the credential identity store class.
	/// </summary>
	[ASCredentialIdentityStore_Proxy]
	public sealed class ASCredentialIdentityStore_Proxy : NSObjectProxyAttribute {
		public ASCredentialIdentityStore_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as the identity store type.
			return new ASCredentialIdentityStore ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASCredentialIdentityStore");
		}
	}
}
/* AuthenticationServices_ASCredentialIdentityStoreState */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the identity store state class.
	/// </summary>
	[ASCredentialIdentityStoreState_Proxy]
	public sealed class ASCredentialIdentityStoreState_Proxy : NSObjectProxyAttribute {
		public ASCredentialIdentityStoreState_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Creates the state wrapper from the handle.
			return new ASCredentialIdentityStoreState ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASCredentialIdentityStoreState");
		}
	}
}
/* AuthenticationServices_ASCredentialProviderExtensionContext */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the credential provider extension context class.
	/// </summary>
	[ASCredentialProviderExtensionContext_Proxy]
	public sealed class ASCredentialProviderExtensionContext_Proxy : NSObjectProxyAttribute {
		public ASCredentialProviderExtensionContext_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as the extension context.
			return new ASCredentialProviderExtensionContext ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASCredentialProviderExtensionContext");
		}
	}
}
/* AuthenticationServices_ASCredentialProviderViewController */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the credential provider view controller class; the UIKit using directive at the
	/// top is relevant to this view-controller type.
	/// </summary>
	[ASCredentialProviderViewController_Proxy]
	public sealed class ASCredentialProviderViewController_Proxy : NSObjectProxyAttribute {
		public ASCredentialProviderViewController_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Returns the controller wrapper typed as NSObject.
			return new ASCredentialProviderViewController ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASCredentialProviderViewController");
		}
	}
}
/* AuthenticationServices_ASCredentialServiceIdentifier */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the credential service identifier class.
	/// </summary>
	[ASCredentialServiceIdentifier_Proxy]
	public sealed class ASCredentialServiceIdentifier_Proxy : NSObjectProxyAttribute {
		public ASCredentialServiceIdentifier_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Each call makes a new identifier wrapper for the given pointer.
			return new ASCredentialServiceIdentifier ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASCredentialServiceIdentifier");
		}
	}
}
/* AuthenticationServices_ASGeneratedPassword */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the generated password class; note the native name is ASGeneratedPassword while
	/// the next proxy's is ASGeneratePasswordsRequest, two different spellings.
	/// </summary>
	[ASGeneratedPassword_Proxy]
	public sealed class ASGeneratedPassword_Proxy : NSObjectProxyAttribute {
		public ASGeneratedPassword_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as a generated password.
			return new ASGeneratedPassword ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// The name here is Generated, not Generate, and it must stay distinct from the request
			// class name below.
			return (nint) Class.GetHandle ("ASGeneratedPassword");
		}
	}
}
/* AuthenticationServices_ASGeneratePasswordsRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the password-generation request class.
	/// </summary>
	[ASGeneratePasswordsRequest_Proxy]
	public sealed class ASGeneratePasswordsRequest_Proxy : NSObjectProxyAttribute {
		public ASGeneratePasswordsRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			return new ASGeneratePasswordsRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// The name uses Generate followed by Passwords in the plural; the literal matches the
			// managed class name exactly.
			return (nint) Class.GetHandle ("ASGeneratePasswordsRequest");
		}
	}
}
/* AuthenticationServices_ASOneTimeCodeCredential */
namespace AuthenticationServices {
	/// <summary>
	/// The one-time code group follows: credential, identity and request.
	/// </summary>
	[ASOneTimeCodeCredential_Proxy]
	public sealed class ASOneTimeCodeCredential_Proxy : NSObjectProxyAttribute {
		public ASOneTimeCodeCredential_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as a one-time code credential.
			return new ASOneTimeCodeCredential ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASOneTimeCodeCredential");
		}
	}
}
/* AuthenticationServices_ASOneTimeCodeCredentialIdentity */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the one-time code identity class.
	/// </summary>
	[ASOneTimeCodeCredentialIdentity_Proxy]
	public sealed class ASOneTimeCodeCredentialIdentity_Proxy : NSObjectProxyAttribute {
		public ASOneTimeCodeCredentialIdentity_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds the identity wrapper from the cast handle.
			return new ASOneTimeCodeCredentialIdentity ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASOneTimeCodeCredentialIdentity");
		}
	}
}
/* AuthenticationServices_ASOneTimeCodeCredentialRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the one-time code request class.
	/// </summary>
	[ASOneTimeCodeCredentialRequest_Proxy]
	public sealed class ASOneTimeCodeCredentialRequest_Proxy : NSObjectProxyAttribute {
		public ASOneTimeCodeCredentialRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Returns a new request wrapper for each call.
			return new ASOneTimeCodeCredentialRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASOneTimeCodeCredentialRequest");
		}
	}
}
/* AuthenticationServices_ASPasskeyAssertionCredential */
namespace AuthenticationServices {
	/// <summary>
	/// The passkey group follows, covering assertion, extension input and output, identity,
	/// request, request parameters and registration types.
	/// </summary>
	[ASPasskeyAssertionCredential_Proxy]
	public sealed class ASPasskeyAssertionCredential_Proxy : NSObjectProxyAttribute {
		public ASPasskeyAssertionCredential_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as a passkey assertion credential.
			return new ASPasskeyAssertionCredential ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyAssertionCredential");
		}
	}
}
/* AuthenticationServices_ASPasskeyAssertionCredentialExtensionInput */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey assertion extension input class.
	/// </summary>
	[ASPasskeyAssertionCredentialExtensionInput_Proxy]
	public sealed class ASPasskeyAssertionCredentialExtensionInput_Proxy : NSObjectProxyAttribute {
		public ASPasskeyAssertionCredentialExtensionInput_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds the extension input wrapper from the handle.
			return new ASPasskeyAssertionCredentialExtensionInput ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyAssertionCredentialExtensionInput");
		}
	}
}
/* AuthenticationServices_ASPasskeyAssertionCredentialExtensionOutput */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey assertion extension output class.
	/// </summary>
	[ASPasskeyAssertionCredentialExtensionOutput_Proxy]
	public sealed class ASPasskeyAssertionCredentialExtensionOutput_Proxy : NSObjectProxyAttribute {
		public ASPasskeyAssertionCredentialExtensionOutput_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds the extension output wrapper from the handle.
			return new ASPasskeyAssertionCredentialExtensionOutput ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyAssertionCredentialExtensionOutput");
		}
	}
}
/* AuthenticationServices_ASPasskeyCredentialIdentity */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey credential identity class.
	/// </summary>
	[ASPasskeyCredentialIdentity_Proxy]
	public sealed class ASPasskeyCredentialIdentity_Proxy : NSObjectProxyAttribute {
		public ASPasskeyCredentialIdentity_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as a passkey identity.
			return new ASPasskeyCredentialIdentity ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyCredentialIdentity");
		}
	}
}
/* AuthenticationServices_ASPasskeyCredentialRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey credential request class.
	/// </summary>
	[ASPasskeyCredentialRequest_Proxy]
	public sealed class ASPasskeyCredentialRequest_Proxy : NSObjectProxyAttribute {
		public ASPasskeyCredentialRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Returns a new request wrapper typed as NSObject.
			return new ASPasskeyCredentialRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyCredentialRequest");
		}
	}
}
/* AuthenticationServices_ASPasskeyCredentialRequestParameters */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey request parameters class.
	/// </summary>
	[ASPasskeyCredentialRequestParameters_Proxy]
	public sealed class ASPasskeyCredentialRequestParameters_Proxy : NSObjectProxyAttribute {
		public ASPasskeyCredentialRequestParameters_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as the request parameters type.
			return new ASPasskeyCredentialRequestParameters ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyCredentialRequestParameters");
		}
	}
}
/* AuthenticationServices_ASPasskeyRegistrationCredential */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey registration credential class.
	/// </summary>
	[ASPasskeyRegistrationCredential_Proxy]
	public sealed class ASPasskeyRegistrationCredential_Proxy : NSObjectProxyAttribute {
		public ASPasskeyRegistrationCredential_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds the registration credential wrapper from the handle.
			return new ASPasskeyRegistrationCredential ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyRegistrationCredential");
		}
	}
}
/* AuthenticationServices_ASPasskeyRegistrationCredentialExtensionInput */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey registration extension input class.
	/// </summary>
	[ASPasskeyRegistrationCredentialExtensionInput_Proxy]
	public sealed class ASPasskeyRegistrationCredentialExtensionInput_Proxy : NSObjectProxyAttribute {
		public ASPasskeyRegistrationCredentialExtensionInput_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as the registration extension input.
			return new ASPasskeyRegistrationCredentialExtensionInput ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyRegistrationCredentialExtensionInput");
		}
	}
}
/* AuthenticationServices_ASPasskeyRegistrationCredentialExtensionOutput */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the passkey registration extension output class.
	/// </summary>
	[ASPasskeyRegistrationCredentialExtensionOutput_Proxy]
	public sealed class ASPasskeyRegistrationCredentialExtensionOutput_Proxy : NSObjectProxyAttribute {
		public ASPasskeyRegistrationCredentialExtensionOutput_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as the registration extension output.
			return new ASPasskeyRegistrationCredentialExtensionOutput ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasskeyRegistrationCredentialExtensionOutput");
		}
	}
}
/* AuthenticationServices_ASPasswordCredential */
namespace AuthenticationServices {
	/// <summary>
	/// The password group follows: credential, identity and request.
	/// </summary>
	[ASPasswordCredential_Proxy]
	public sealed class ASPasswordCredential_Proxy : NSObjectProxyAttribute {
		public ASPasswordCredential_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as a password credential.
			return new ASPasswordCredential ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasswordCredential");
		}
	}
}
/* AuthenticationServices_ASPasswordCredentialIdentity */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the password credential identity class.
	/// </summary>
	[ASPasswordCredentialIdentity_Proxy]
	public sealed class ASPasswordCredentialIdentity_Proxy : NSObjectProxyAttribute {
		public ASPasswordCredentialIdentity_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds the password identity wrapper from the handle.
			return new ASPasswordCredentialIdentity ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasswordCredentialIdentity");
		}
	}
}
/* AuthenticationServices_ASPasswordCredentialRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the password credential request class.
	/// </summary>
	[ASPasswordCredentialRequest_Proxy]
	public sealed class ASPasswordCredentialRequest_Proxy : NSObjectProxyAttribute {
		public ASPasswordCredentialRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Returns a new password request wrapper for each call.
			return new ASPasswordCredentialRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPasswordCredentialRequest");
		}
	}
}
/* AuthenticationServices_ASPublicKeyCredentialClientData */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the public key credential client data class.
	/// </summary>
	[ASPublicKeyCredentialClientData_Proxy]
	public sealed class ASPublicKeyCredentialClientData_Proxy : NSObjectProxyAttribute {
		public ASPublicKeyCredentialClientData_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as client data.
			return new ASPublicKeyCredentialClientData ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASPublicKeyCredentialClientData");
		}
	}
}
/* AuthenticationServices_ASSavePasswordRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the save-password request class.
	/// </summary>
	[ASSavePasswordRequest_Proxy]
	public sealed class ASSavePasswordRequest_Proxy : NSObjectProxyAttribute {
		public ASSavePasswordRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds the save-password request wrapper from the handle.
			return new ASSavePasswordRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASSavePasswordRequest");
		}
	}
}
/* AuthenticationServices_ASSettingsHelper */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the settings helper class.
	/// </summary>
	[ASSettingsHelper_Proxy]
	public sealed class ASSettingsHelper_Proxy : NSObjectProxyAttribute {
		public ASSettingsHelper_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as the settings helper type.
			return new ASSettingsHelper ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASSettingsHelper");
		}
	}
}
/* AuthenticationServices_ASWebAuthenticationSession */
namespace AuthenticationServices {
	/// <summary>
	/// The web authentication session group follows: session, callback, request and request
	/// delegate.
	/// </summary>
	[ASWebAuthenticationSession_Proxy]
	public sealed class ASWebAuthenticationSession_Proxy : NSObjectProxyAttribute {
		public ASWebAuthenticationSession_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Wraps the pointer as a web authentication session.
			return new ASWebAuthenticationSession ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASWebAuthenticationSession");
		}
	}
}
/* AuthenticationServices_ASWebAuthenticationSessionCallback */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the web authentication session callback class.
	/// </summary>
	[ASWebAuthenticationSessionCallback_Proxy]
	public sealed class ASWebAuthenticationSessionCallback_Proxy : NSObjectProxyAttribute {
		public ASWebAuthenticationSessionCallback_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Builds the callback wrapper from the handle.
			return new ASWebAuthenticationSessionCallback ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASWebAuthenticationSessionCallback");
		}
	}
}
/* AuthenticationServices_ASWebAuthenticationSessionRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the web authentication session request class.
	/// </summary>
	[ASWebAuthenticationSessionRequest_Proxy]
	public sealed class ASWebAuthenticationSessionRequest_Proxy : NSObjectProxyAttribute {
		public ASWebAuthenticationSessionRequest_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// Returns a new session request wrapper for each call.
			return new ASWebAuthenticationSessionRequest ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			return (nint) Class.GetHandle ("ASWebAuthenticationSessionRequest");
		}
	}
}
/* AuthenticationServices_ASWebAuthenticationSessionRequestDelegate */
namespace AuthenticationServices {
	/// <summary>
	/// Proxy for the session request delegate class, the one NSObject proxy here whose lookup name
	/// is not the bare managed class name.
	/// </summary>
	[ASWebAuthenticationSessionRequestDelegate_Proxy]
	public sealed class ASWebAuthenticationSessionRequestDelegate_Proxy : NSObjectProxyAttribute {
		public ASWebAuthenticationSessionRequestDelegate_Proxy ()
		{
		}

		public override NSObject CreateObject (nint af)
		{
			// The managed type is ASWebAuthenticationSessionRequestDelegate, even though the
			// native lookup below uses a longer name.
			return new ASWebAuthenticationSessionRequestDelegate ((NativeHandle) af);
		}

		public override nint GetClassHandle (ref bool af)
		{
			af = false;
			// Unlike the other lookups, this string joins a prefix and the namespace to the type
			// name with underscores. The lookup uses exactly this text, so it must be kept in step
			// with the name the native class is registered under, not with the C# name.
			return (nint) Class.GetHandle ("Microsoft_MacCatalyst__AuthenticationServices_ASWebAuthenticationSessionRequestDelegate");
		}
	}
}
/* AuthenticationServices_IASAccountAuthenticationModificationControllerDelegate */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxies start here. They derive from ProtocolProxyAttribute instead, return
	/// INativeObject instead of NSObject, and take a second bool argument in CreateObject; there is
	/// no class-handle lookup or ref flag.
	/// </summary>
	[IASAccountAuthenticationModificationControllerDelegate_Proxy]
	public sealed class IASAccountAuthenticationModificationControllerDelegate_Proxy : ProtocolProxyAttribute {
		public IASAccountAuthenticationModificationControllerDelegate_Proxy ()
		{
		}

		/// <summary>
		/// Both arguments are passed straight to the wrapper constructor; af is cast to
		/// NativeHandle and ag is passed through unchanged, with no check on either.
		/// </summary>
		public override INativeObject CreateObject (nint af, bool ag)
		{
			// The created object is the Wrapper class for the protocol, not a class named after
			// the interface; the proxy name is I, then the protocol name, then _Proxy, and the
			// wrapper name is the protocol name followed by Wrapper.
			return new ASAccountAuthenticationModificationControllerDelegateWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			return "ASAccountAuthenticationModificationControllerDelegate";
		}
	}
}
/* AuthenticationServices_IASAccountAuthenticationModificationControllerPresentationContextProviding */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the modification controller presentation context provider.
	/// </summary>
	[IASAccountAuthenticationModificationControllerPresentationContextProviding_Proxy]
	public sealed class IASAccountAuthenticationModificationControllerPresentationContextProviding_Proxy : ProtocolProxyAttribute {
		public IASAccountAuthenticationModificationControllerPresentationContextProviding_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Builds the presentation context provider wrapper, forwarding both arguments
			// unchanged.
			return new ASAccountAuthenticationModificationControllerPresentationContextProvidingWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			// Returns the protocol name as a fixed literal; renaming the interface does not change
			// it.
			return "ASAccountAuthenticationModificationControllerPresentationContextProviding";
		}
	}
}
/* AuthenticationServices_IASAuthorizationControllerDelegate */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the authorization controller delegate.
	/// </summary>
	[IASAuthorizationControllerDelegate_Proxy]
	public sealed class IASAuthorizationControllerDelegate_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationControllerDelegate_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Creates a new delegate wrapper for each call, passing af as a handle and ag as
			// given.
			return new ASAuthorizationControllerDelegateWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			// The name is the interface name without its leading I.
			return "ASAuthorizationControllerDelegate";
		}
	}
}
/* AuthenticationServices_IASAuthorizationControllerPresentationContextProviding */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the authorization controller presentation context provider.
	/// </summary>
	[IASAuthorizationControllerPresentationContextProviding_Proxy]
	public sealed class IASAuthorizationControllerPresentationContextProviding_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationControllerPresentationContextProviding_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Wraps the pointer and flag in the presentation context wrapper.
			return new ASAuthorizationControllerPresentationContextProvidingWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			return "ASAuthorizationControllerPresentationContextProviding";
		}
	}
}
/* AuthenticationServices_IASAuthorizationCredential */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the authorization credential protocol.
	/// </summary>
	[IASAuthorizationCredential_Proxy]
	public sealed class IASAuthorizationCredential_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationCredential_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Creates the credential wrapper; like the others, it keeps no reference to the
			// result.
			return new ASAuthorizationCredentialWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			// The string must match the protocol name exactly, letter case included.
			return "ASAuthorizationCredential";
		}
	}
}
/* AuthenticationServices_IASAuthorizationProvider */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the authorization provider protocol.
	/// </summary>
	[IASAuthorizationProvider_Proxy]
	public sealed class IASAuthorizationProvider_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationProvider_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Builds the provider wrapper from the pointer and flag.
			return new ASAuthorizationProviderWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			return "ASAuthorizationProvider";
		}
	}
}
/* AuthenticationServices_IASAuthorizationProviderExtensionAuthorizationRequestHandler */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the provider extension request handler protocol.
	/// </summary>
	[IASAuthorizationProviderExtensionAuthorizationRequestHandler_Proxy]
	public sealed class IASAuthorizationProviderExtensionAuthorizationRequestHandler_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationProviderExtensionAuthorizationRequestHandler_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Wraps the handle and flag in the request handler wrapper.
			return new ASAuthorizationProviderExtensionAuthorizationRequestHandlerWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			// Returns the long protocol name unchanged; it equals the interface name without the
			// I.
			return "ASAuthorizationProviderExtensionAuthorizationRequestHandler";
		}
	}
}
/* AuthenticationServices_IASAuthorizationPublicKeyCredentialAssertion */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the public key credential assertion protocol.
	/// </summary>
	[IASAuthorizationPublicKeyCredentialAssertion_Proxy]
	public sealed class IASAuthorizationPublicKeyCredentialAssertion_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationPublicKeyCredentialAssertion_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Creates the assertion wrapper from the pointer and flag.
			return new ASAuthorizationPublicKeyCredentialAssertionWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			return "ASAuthorizationPublicKeyCredentialAssertion";
		}
	}
}
/* AuthenticationServices_IASAuthorizationPublicKeyCredentialAssertionRequest */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the public key credential assertion request protocol.
	/// </summary>
	[IASAuthorizationPublicKeyCredentialAssertionRequest_Proxy]
	public sealed class IASAuthorizationPublicKeyCredentialAssertionRequest_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationPublicKeyCredentialAssertionRequest_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Builds the assertion request wrapper, forwarding both arguments.
			return new ASAuthorizationPublicKeyCredentialAssertionRequestWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			return "ASAuthorizationPublicKeyCredentialAssertionRequest";
		}
	}
}
/* AuthenticationServices_IASAuthorizationPublicKeyCredentialDescriptor */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the public key credential descriptor protocol; the security-key
	/// descriptor class near the top of this file has a separate proxy.
	/// </summary>
	[IASAuthorizationPublicKeyCredentialDescriptor_Proxy]
	public sealed class IASAuthorizationPublicKeyCredentialDescriptor_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationPublicKeyCredentialDescriptor_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Creates the descriptor wrapper from the pointer and flag.
			return new ASAuthorizationPublicKeyCredentialDescriptorWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			// Returns the protocol name, which differs from the security-key descriptor class name
			// looked up earlier in this file.
			return "ASAuthorizationPublicKeyCredentialDescriptor";
		}
	}
}
/* AuthenticationServices_IASAuthorizationPublicKeyCredentialRegistration */
namespace AuthenticationServices {
	/// <summary>
	/// Protocol proxy for the public key credential registration protocol, the last proxy here.
	/// </summary>
	[IASAuthorizationPublicKeyCredentialRegistration_Proxy]
	public sealed class IASAuthorizationPublicKeyCredentialRegistration_Proxy : ProtocolProxyAttribute {
		public IASAuthorizationPublicKeyCredentialRegistration_Proxy ()
		{
		}

		public override INativeObject CreateObject (nint af, bool ag)
		{
			// Builds the registration wrapper, forwarding af as a NativeHandle and ag unchanged.
			return new ASAuthorizationPublicKeyCredentialRegistrationWrapper ((NativeHandle) af, ag);
		}

		public override string GetProtocolName ()
		{
			// Returns the fixed protocol name; like the others, it depends on nothing but this
			// literal.
			return "ASAuthorizationPublicKeyCredentialRegistration";
		}
	}
}
