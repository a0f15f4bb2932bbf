/*
 * Maps SceneKit protocols to managed wrapper classes. Each proxy returns the Objective-C protocol
 * name used for matching and builds the corresponding wrapper from a handle and an ownership flag.
 * Only protocol proxies appear here.
 */
using System;
using ObjCRuntime;
using Foundation;
namespace SceneKit {
	[ISCNActionable_Proxy]
	public sealed class ISCNActionable_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new SCNActionableWrapper (handle, owns);
		public override string GetProtocolName () => "SCNActionable";
	}
	[ISCNAnimatable_Proxy]
	public sealed class ISCNAnimatable_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new SCNAnimatableWrapper (handle, owns);
		public override string GetProtocolName () => "SCNAnimatable";
	}
	[ISCNAnimationProtocol_Proxy]
	public sealed class ISCNAnimationProtocol_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new SCNAnimationProtocolWrapper (handle, owns);
		/// <summary>
		/// The protocol name is SCNAnimation, although the wrapper and proxy carry a Protocol
		/// suffix. Matching goes by this string, so it must stay the native name.
		/// </summary>
		public override string GetProtocolName () => "SCNAnimation";
	}
	[ISCNAvoidOccluderConstraintDelegate_Proxy]
	public sealed class ISCNAvoidOccluderConstraintDelegate_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new SCNAvoidOccluderConstraintDelegateWrapper (handle, owns);
		public override string GetProtocolName () => "SCNAvoidOccluderConstraintDelegate";
	}
	[ISCNBoundingVolume_Proxy]
	public sealed class ISCNBoundingVolume_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new SCNBoundingVolumeWrapper (handle, owns);
		public override string GetProtocolName () => "SCNBoundingVolume";
	}
	[ISCNBufferStream_Proxy]
	public sealed class ISCNBufferStream_Proxy : ProtocolProxyAttribute {
		public override INativeObject CreateObject (nint handle, bool owns) => new SCNBufferStreamWrapper (handle, owns);
		/// <summary>
		/// SCNBufferStream is the last entry; a new protocol needs another proxy pairing its exact
		/// native name with its wrapper type.
		/// </summary>
		public override string GetProtocolName () => "SCNBufferStream";
	}
}
