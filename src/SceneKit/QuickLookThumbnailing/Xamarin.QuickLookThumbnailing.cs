/*
 * Registers QuickLookThumbnailing types for the runtime's handle-to-object mapping. Each proxy
 * names one native class for Class.GetHandle and builds the managed wrapper of the same name from
 * a handle, with is_custom_type false throughout. No state is shared between the proxies; each is
 * an independent pair of lookup and construction.
 */
using System;
using ObjCRuntime;
using Foundation;
namespace QuickLookThumbnailing {
	[QLFileThumbnailRequest_Proxy]
	public sealed class QLFileThumbnailRequest_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// Example: a native thumbnail request pointer passed in as handle comes back as a new
		/// QLFileThumbnailRequest bound to that same pointer; which proxy applies is decided by the
		/// caller.
		/// </summary>
		public override NSObject CreateObject (nint handle) => new QLFileThumbnailRequest (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLFileThumbnailRequest");
		}
	}
	[QLThumbnailGenerationRequest_Proxy]
	public sealed class QLThumbnailGenerationRequest_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLThumbnailGenerationRequest (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLThumbnailGenerationRequest");
		}
	}
	[QLThumbnailGenerator_Proxy]
	public sealed class QLThumbnailGenerator_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLThumbnailGenerator (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLThumbnailGenerator");
		}
	}
	[QLThumbnailProvider_Proxy]
	public sealed class QLThumbnailProvider_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLThumbnailProvider (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLThumbnailProvider");
		}
	}
	[QLThumbnailReply_Proxy]
	public sealed class QLThumbnailReply_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLThumbnailReply (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLThumbnailReply");
		}
	}
	/// <summary>
	/// QLThumbnailRepresentation closes the list. Adding a type means adding another proxy whose
	/// class string and constructor both name that type.
	/// </summary>
	[QLThumbnailRepresentation_Proxy]
	public sealed class QLThumbnailRepresentation_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLThumbnailRepresentation (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLThumbnailRepresentation");
		}
	}
}
