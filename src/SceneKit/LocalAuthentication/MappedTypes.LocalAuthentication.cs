/*
 * Maps native objects to LAEnvironmentObserverWrapper: CreateObject forwards af and ag unchanged
 * and returns a new instance.
 */
namespace LocalAuthentication {
	[LAEnvironmentObserverWrapper_Proxy]
	public sealed class LAEnvironmentObserverWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new LAEnvironmentObserverWrapper (af, ag); }
	}
} /* LocalAuthentication */
