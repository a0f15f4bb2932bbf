/*
 * Maps the collaboration view's nested appearance type to a native class named from namespace,
 * outer class and nested class joined by underscores.
 */
namespace SharedWithYou__SWCollaborationView;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SWCollaborationViewAppearance_Proxy]
public sealed class SWCollaborationViewAppearance_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The constructed type is nested inside the view class, so it is reached through the fully
		// qualified outer type.
		return new global::SharedWithYou.SWCollaborationView.SWCollaborationViewAppearance (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		// As with the attribution view appearance proxy, created is set to true here rather than
		// false.
		created = true;
		return global::ObjCRuntime.Class.GetHandle ("SharedWithYou_SWCollaborationView_SWCollaborationViewAppearance");
	}
}
