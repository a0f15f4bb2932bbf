/*
 * Maps the attribution view's nested appearance type to a native class whose name joins namespace,
 * outer class and nested class with underscores.
 */
namespace SharedWithYou__SWAttributionView;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWAttributionViewAppearance_Proxy]
public sealed class SWAttributionViewAppearance_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new global::SharedWithYou.SWAttributionView.SWAttributionViewAppearance (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		// This proxy and the collaboration view appearance proxy are the only ones in this
		// document that set created to true.
		created = true;
		return global::ObjCRuntime.Class.GetHandle ("SharedWithYou_SWAttributionView_SWAttributionViewAppearance");
	}
}
