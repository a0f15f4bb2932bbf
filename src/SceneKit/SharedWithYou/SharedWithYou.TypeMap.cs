/*
 * Maps SharedWithYou types to native code in two ways. Protocol proxies, named after managed
 * interfaces with a leading I, build a wrapper object from a handle and an ownership flag and
 * report the bare protocol name. The class proxy for the attribution view wraps a handle directly
 * and looks up its native class by name, with created set to false. None of the proxies share
 * state.
 */
namespace SharedWithYou;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[ISWCollaborationViewDelegate_Proxy]
public sealed class ISWCollaborationViewDelegate_Proxy : global::ObjCRuntime.ProtocolProxyAttribute
{
	/// <summary>
	/// This receives an ownership flag as well as the handle and passes both unchanged to the
	/// wrapper's constructor. The proxy itself does nothing with ownership. The result is typed
	/// only as INativeObject, not NSObject.
	/// </summary>
	public override global::ObjCRuntime.INativeObject CreateObject(nint handle, bool owns)
	{
		return new SWCollaborationViewDelegateWrapper (handle, owns);
	}

	public override string GetProtocolName()
	{
		return "SWCollaborationViewDelegate";
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[ISWHighlightCenterDelegate_Proxy]
public sealed class ISWHighlightCenterDelegate_Proxy : global::ObjCRuntime.ProtocolProxyAttribute
{
	public override global::ObjCRuntime.INativeObject CreateObject(nint handle, bool owns)
	{
		return new SWHighlightCenterDelegateWrapper (handle, owns);
	}

	public override string GetProtocolName()
	{
		return "SWHighlightCenterDelegate";
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[ISWHighlightEvent_Proxy]
public sealed class ISWHighlightEvent_Proxy : global::ObjCRuntime.ProtocolProxyAttribute
{
	public override global::ObjCRuntime.INativeObject CreateObject(nint handle, bool owns)
	{
		// The event protocol gets a wrapper in the same way as the delegate protocols, through the
		// handle and ownership flag, even though it is not a delegate.
		return new SWHighlightEventWrapper (handle, owns);
	}

	public override string GetProtocolName()
	{
		return "SWHighlightEvent";
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWAttributionView_Proxy]
public sealed class SWAttributionView_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// Unlike the protocol proxies above, this class proxy takes no ownership flag and returns
		// an NSObject.
		return new SWAttributionView (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SWAttributionView");
	}
}
