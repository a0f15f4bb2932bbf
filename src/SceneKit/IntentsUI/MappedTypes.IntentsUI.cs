/*
 * Maps native objects to managed wrapper types for IntentsUI using the same pattern as Intents:
 * sealed INativeObjectProxyAttribute subclasses, each applied to itself, whose CreateObject
 * forwards nint af and bool ag unchanged to one wrapper constructor and returns the new object as
 * an INativeObject.
 */
namespace IntentsUI {
	[INUIAddVoiceShortcutButtonDelegateWrapper_Proxy]
	public sealed class INUIAddVoiceShortcutButtonDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Creates a fresh delegate wrapper on every call; this proxy keeps no state.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INUIAddVoiceShortcutButtonDelegateWrapper (af, ag); }
	}
	[INUIAddVoiceShortcutViewControllerDelegateWrapper_Proxy]
	public sealed class INUIAddVoiceShortcutViewControllerDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INUIAddVoiceShortcutViewControllerDelegateWrapper (af, ag); }
	}
	[INUIEditVoiceShortcutViewControllerDelegateWrapper_Proxy]
	public sealed class INUIEditVoiceShortcutViewControllerDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INUIEditVoiceShortcutViewControllerDelegateWrapper (af, ag); }
	}
	[INUIHostedViewControllingWrapper_Proxy]
	public sealed class INUIHostedViewControllingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The constructed type is fixed, so af's value never changes which wrapper comes back.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INUIHostedViewControllingWrapper (af, ag); }
	}
	[INUIHostedViewSiriProvidingWrapper_Proxy]
	public sealed class INUIHostedViewSiriProvidingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// No check is made on af or ag before construction; both go straight to the wrapper.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INUIHostedViewSiriProvidingWrapper (af, ag); }
	}
} /* IntentsUI */
