/*
 * Maps native QuickLook objects to managed wrappers. For each bound type, a sealed proxy supplies
 * two things: the Objective-C class handle to look up, and a factory that wraps a raw handle in
 * the matching managed class. Every proxy in this file reports is_custom_type as false. The
 * pairing of class name and constructor is the whole contract, so changing one side without the
 * other makes lookup and wrapping disagree.
 */
using System;
using ObjCRuntime;
using Foundation;
namespace QuickLook {
	[QLPreviewControllerDataSource_Proxy]
	public sealed class QLPreviewControllerDataSource_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// The factory does no lookup of its own: it only runs the managed type's handle
		/// constructor, so the caller must already know the handle belongs to this class.
		/// </summary>
		public override NSObject CreateObject (nint handle) => new QLPreviewControllerDataSource (handle);
		/// <summary>
		/// Class.GetHandle resolves the class by its exact name in the Objective-C runtime. The
		/// flag is written before returning, so the caller reads both the handle and the flag from
		/// a single call.
		/// </summary>
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			// The data source and delegate proxies resolve a prefixed class name rather than the
			// bare framework name used from QLPreviewProvider onward. This string must match that
			// runtime name character for character.
			return Class.GetHandle ("Microsoft_MacCatalyst__QuickLook_QLPreviewControllerDataSource");
		}
	}
	[QLPreviewControllerDelegate_Proxy]
	public sealed class QLPreviewControllerDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLPreviewControllerDelegate (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__QuickLook_QLPreviewControllerDelegate");
		}
	}
	[QLPreviewItem_Proxy]
	public sealed class QLPreviewItem_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLPreviewItem (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("Microsoft_MacCatalyst__QuickLook_QLPreviewItem");
		}
	}
	[QLPreviewProvider_Proxy]
	public sealed class QLPreviewProvider_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// QLPreviewProvider and the proxies after it use the plain framework class name, so the
		/// handle comes straight from the system class of that name.
		/// </summary>
		public override NSObject CreateObject (nint handle) => new QLPreviewProvider (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLPreviewProvider");
		}
	}
	[QLPreviewReply_Proxy]
	public sealed class QLPreviewReply_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLPreviewReply (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLPreviewReply");
		}
	}
	[QLPreviewReplyAttachment_Proxy]
	public sealed class QLPreviewReplyAttachment_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLPreviewReplyAttachment (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLPreviewReplyAttachment");
		}
	}
	[QLPreviewSceneActivationConfiguration_Proxy]
	public sealed class QLPreviewSceneActivationConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLPreviewSceneActivationConfiguration (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLPreviewSceneActivationConfiguration");
		}
	}
	[QLPreviewSceneOptions_Proxy]
	public sealed class QLPreviewSceneOptions_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle) => new QLPreviewSceneOptions (handle);
		public override nint GetClassHandle (ref bool is_custom_type)
		{
			is_custom_type = false;
			return Class.GetHandle ("QLPreviewSceneOptions");
		}
	}
}
