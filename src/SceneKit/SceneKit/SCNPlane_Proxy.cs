/*
 * Lets a native SCNPlane pointer be wrapped as a managed SCNPlane and its class resolved by its
 * plain name.
 */
using System;
using ObjCRuntime;
using Foundation;

namespace SceneKit {
	[SCNPlane_Proxy]
	public sealed class SCNPlane_Proxy : NSObjectProxyAttribute {
		public SCNPlane_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPlane (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPlane");
		}
	}
}
