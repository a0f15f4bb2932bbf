/*
 * Maps the single ServiceManagement wrapper type to its native class: CreateObject wraps a handle
 * in a new instance, and GetClassHandle reports created as false and resolves the class by name.
 */
namespace ServiceManagement;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SMAppService_Proxy]
public sealed class SMAppService_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SMAppService (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SMAppService");
	}
}
