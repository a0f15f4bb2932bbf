/*
 * Maps SharedWithYou wrapper classes for highlights, highlight events, the highlight center, the
 * remove-participant alert controller and two concrete delegate classes to native classes.
 * CreateObject wraps a handle through each type's handle constructor, and GetClassHandle sets
 * created to false and looks up a class name. The two delegate proxies look up prefixed registered
 * names, while the others use the plain native names. These NSObject proxies sit alongside the
 * protocol proxies for the matching delegate interfaces in the same namespace.
 */
namespace SharedWithYou;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWCollaborationViewDelegate_Proxy]
public sealed class SWCollaborationViewDelegate_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// This is the concrete delegate class, which is separate from the
		// ISWCollaborationViewDelegate protocol proxy. That proxy builds a protocol wrapper with
		// an ownership flag, whereas this one builds the class from the handle alone.
		return new SWCollaborationViewDelegate (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		// The name combines a platform prefix, the managed namespace and the type name with
		// underscores, so it is not the plain native name. It changes in step with the managed
		// type's namespace and name, not with the native protocol name.
		return global::ObjCRuntime.Class.GetHandle ("Microsoft_MacCatalyst__SharedWithYou_SWCollaborationViewDelegate");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWHighlight_Proxy]
public sealed class SWHighlight_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWHighlight (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWHighlight");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWHighlightCenter_Proxy]
public sealed class SWHighlightCenter_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWHighlightCenter (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWHighlightCenter");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWHighlightCenterDelegate_Proxy]
public sealed class SWHighlightCenterDelegate_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// This mirrors the collaboration view delegate proxy: the concrete class is built from the
		// handle alone, while the protocol side is handled by ISWHighlightCenterDelegate_Proxy.
		return new SWHighlightCenterDelegate (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		// This uses the same prefixed naming as the other delegate proxy in this namespace, so it
		// follows the managed namespace and type name rather than the native protocol name.
		return global::ObjCRuntime.Class.GetHandle ("Microsoft_MacCatalyst__SharedWithYou_SWHighlightCenterDelegate");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWHighlightChangeEvent_Proxy]
public sealed class SWHighlightChangeEvent_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The highlight event types (change, membership, mention and persistence) each have their
		// own proxy with a matching constructor and class-name literal.
		return new SWHighlightChangeEvent (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWHighlightChangeEvent");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWHighlightMembershipEvent_Proxy]
public sealed class SWHighlightMembershipEvent_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWHighlightMembershipEvent (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWHighlightMembershipEvent");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWHighlightMentionEvent_Proxy]
public sealed class SWHighlightMentionEvent_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWHighlightMentionEvent (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWHighlightMentionEvent");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWHighlightPersistenceEvent_Proxy]
public sealed class SWHighlightPersistenceEvent_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SWHighlightPersistenceEvent (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWHighlightPersistenceEvent");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWRemoveParticipantAlertController_Proxy]
public sealed class SWRemoveParticipantAlertController_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The alert controller is wrapped the same way as the data classes; its constructor gets
		// only the handle.
		return new SWRemoveParticipantAlertController (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWRemoveParticipantAlertController");
	}
}
