/*
 * Maps SharedWithYouCore types to native code. The collaboration action handler interface gets a
 * protocol proxy that wraps a handle and an ownership flag and reports the bare protocol name. The
 * action, coordinator and metadata classes get class proxies that wrap a handle directly and
 * resolve their native classes by plain name with created set to false.
 */
namespace SharedWithYouCore;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[ISWCollaborationActionHandler_Proxy]
public sealed class ISWCollaborationActionHandler_Proxy : global::ObjCRuntime.ProtocolProxyAttribute
{
	/// <summary>
	/// Both the handle and the ownership flag go unchanged to the wrapper constructor, and the
	/// result is exposed only as INativeObject.
	/// </summary>
	public override global::ObjCRuntime.INativeObject CreateObject(nint handle, bool owns)
	{
		return new SWCollaborationActionHandlerWrapper (handle, owns);
	}

	public override string GetProtocolName()
	{
		// The name is the managed interface name without its leading I.
		return "SWCollaborationActionHandler";
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWAction_Proxy]
public sealed class SWAction_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWAction (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWAction");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWCollaborationCoordinator_Proxy]
public sealed class SWCollaborationCoordinator_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The coordinator is wrapped from the handle alone, the same way as the action and
		// metadata classes.
		return new SWCollaborationCoordinator (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWCollaborationCoordinator");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWCollaborationMetadata_Proxy]
public sealed class SWCollaborationMetadata_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWCollaborationMetadata (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWCollaborationMetadata");
	}
}
