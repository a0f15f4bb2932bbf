/*
 * Maps each SceneKit protocol name to a wrapper factory, so a native pointer known by protocol
 * alone can be given a managed object. Each sealed class tags itself with its own attribute and
 * overrides two members of ProtocolProxyAttribute: CreateObject passes the pointer and the
 * ownership flag to a wrapper type's constructor, and GetProtocolName returns the protocol's name
 * as a fixed string. Unlike the class proxies, no Class.GetHandle lookup is made here; only text
 * is returned.
 */
using System;
using ObjCRuntime;
using Foundation;

namespace SceneKit {
	[ISCNCameraControlConfiguration_Proxy]
	public sealed class ISCNCameraControlConfiguration_Proxy : ProtocolProxyAttribute {
		public ISCNCameraControlConfiguration_Proxy () : base ()
		{
		}

		/// <summary>
		/// The owns flag goes through untouched; this method makes no ownership decision of its
		/// own.
		/// </summary>
		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			return new SCNCameraControlConfigurationWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			// Only a string is returned; this method does no lookup of the protocol itself.
			return "SCNCameraControlConfiguration";
		}
	}

	[ISCNCameraControllerDelegate_Proxy]
	public sealed class ISCNCameraControllerDelegate_Proxy : ProtocolProxyAttribute {
		public ISCNCameraControllerDelegate_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			// Builds a new wrapper on each call; nothing is cached in the proxy.
			return new SCNCameraControllerDelegateWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNCameraControllerDelegate";
		}
	}

	[ISCNNodeRendererDelegate_Proxy]
	public sealed class ISCNNodeRendererDelegate_Proxy : ProtocolProxyAttribute {
		public ISCNNodeRendererDelegate_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			return new SCNNodeRendererDelegateWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNNodeRendererDelegate";
		}
	}

	[ISCNPhysicsContactDelegate_Proxy]
	public sealed class ISCNPhysicsContactDelegate_Proxy : ProtocolProxyAttribute {
		public ISCNPhysicsContactDelegate_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			// The contact delegate wrapper, paired with the protocol name below.
			return new SCNPhysicsContactDelegateWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNPhysicsContactDelegate";
		}
	}

	[ISCNProgramDelegate_Proxy]
	public sealed class ISCNProgramDelegate_Proxy : ProtocolProxyAttribute {
		public ISCNProgramDelegate_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			return new SCNProgramDelegateWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNProgramDelegate";
		}
	}

	[ISCNSceneExportDelegate_Proxy]
	public sealed class ISCNSceneExportDelegate_Proxy : ProtocolProxyAttribute {
		public ISCNSceneExportDelegate_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			// The handle and flag are passed to the wrapper constructor in the same order as
			// received.
			return new SCNSceneExportDelegateWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNSceneExportDelegate";
		}
	}

	[ISCNSceneRenderer_Proxy]
	public sealed class ISCNSceneRenderer_Proxy : ProtocolProxyAttribute {
		public ISCNSceneRenderer_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			// SCNSceneRenderer, unlike the others here, has no Delegate suffix, yet is proxied the
			// same way.
			return new SCNSceneRendererWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNSceneRenderer";
		}
	}

	[ISCNSceneRendererDelegate_Proxy]
	public sealed class ISCNSceneRendererDelegate_Proxy : ProtocolProxyAttribute {
		public ISCNSceneRendererDelegate_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			return new SCNSceneRendererDelegateWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNSceneRendererDelegate";
		}
	}

	[ISCNShadable_Proxy]
	public sealed class ISCNShadable_Proxy : ProtocolProxyAttribute {
		public ISCNShadable_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			return new SCNShadableWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			return "SCNShadable";
		}
	}

	[ISCNTechniqueSupport_Proxy]
	public sealed class ISCNTechniqueSupport_Proxy : ProtocolProxyAttribute {
		public ISCNTechniqueSupport_Proxy () : base ()
		{
		}

		public override INativeObject CreateObject (IntPtr handle, bool owns)
		{
			return new SCNTechniqueSupportWrapper (handle, owns);
		}

		public override string GetProtocolName ()
		{
			// The returned name is the interface name without its leading I.
			return "SCNTechniqueSupport";
		}
	}
}
