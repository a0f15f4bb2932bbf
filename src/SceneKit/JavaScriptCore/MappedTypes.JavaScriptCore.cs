/*
 * Maps native objects to JSExportWrapper: CreateObject passes af and ag unchanged to its
 * constructor.
 */
namespace JavaScriptCore {
	[JSExportWrapper_Proxy]
	public sealed class JSExportWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new JSExportWrapper (af, ag); }
	}
} /* JavaScriptCore */
