/*
 * Maps two more SharedWithYou class wrappers, the collaboration highlight and the collaboration
 * view, to their native classes. Each wraps a handle in a new instance and resolves the class by
 * its plain name with created set to false.
 */
namespace SharedWithYou;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWCollaborationHighlight_Proxy]
public sealed class SWCollaborationHighlight_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWCollaborationHighlight (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		// This literal matches the managed type name exactly, as most of the class proxies here
		// do.
		return global::ObjCRuntime.Class.GetHandle ("SWCollaborationHighlight");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWCollaborationView_Proxy]
public sealed class SWCollaborationView_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWCollaborationView (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWCollaborationView");
	}
}
