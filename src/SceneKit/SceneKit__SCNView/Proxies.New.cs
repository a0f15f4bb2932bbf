/*
 * Registers proxies for the nested SCNView appearance type and for the ScreenCaptureKit bindings,
 * in two shapes. NSObjectProxyAttribute subclasses turn a native pointer into a managed object
 * through the type's nint constructor and name the Objective-C class for Class.GetHandle.
 * ProtocolProxyAttribute subclasses, all with names starting with I, instead build a wrapper from
 * the pointer plus an ownership flag and return the protocol name as a string. The appearance
 * proxy stands apart: it sets gotSuper to true and resolves a name built from the namespace, the
 * outer class and the nested class. Nothing is cached or shared between proxies.
 */
namespace SceneKit__SCNView {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	/// <summary>
	/// The namespace joins SceneKit and SCNView with a double underscore, matching where the
	/// proxied type sits: SCNViewAppearance is nested inside SceneKit.SCNView.
	/// </summary>
	[SCNViewAppearance_Proxy]
	public sealed class SCNViewAppearance_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		/// <summary>
		/// As with every proxy, the [SCNViewAppearance_Proxy] attribute use relies on this public
		/// parameterless constructor.
		/// </summary>
		public SCNViewAppearance_Proxy() { }
		/// <summary>
		/// The nested type is written out in full because this namespace is not SceneKit and has no
		/// using directive for it. Neither SCNView nor SCNViewAppearance would resolve by its short
		/// name from here.
		/// </summary>
		public override NSObject CreateObject (nint ptr) { return new SceneKit.SCNView.SCNViewAppearance (ptr);  }
		/// <summary>
		/// This is the only proxy in this document that sets gotSuper to true. The looked-up name
		/// joins namespace, outer class and nested class with single underscores: SceneKit, SCNView
		/// and SCNViewAppearance become the literal passed to Class.GetHandle.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = true; return Class.GetHandle ("SceneKit_SCNView_SCNViewAppearance"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	/// <summary>
	/// This proxy derives from ProtocolProxyAttribute instead of NSObjectProxyAttribute. Its
	/// overrides are therefore a two-argument CreateObject returning INativeObject and a protocol
	/// name, not a class handle with a gotSuper flag.
	/// </summary>
	[ISCClipBufferingOutputDelegate_Proxy]
	public sealed class ISCClipBufferingOutputDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public ISCClipBufferingOutputDelegate_Proxy() { }
		/// <summary>
		/// Both the pointer and the owns flag are forwarded unchanged to the wrapper constructor.
		/// The caller decides ownership, and this method neither retains nor releases anything
		/// itself.
		/// </summary>
		public override INativeObject CreateObject (nint ptr, bool owns)  { return new SCClipBufferingOutputDelegateWrapper (ptr, owns); }
		public override string GetProtocolName () { return "SCClipBufferingOutputDelegate"; }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[ISCContentSharingPickerObserver_Proxy]
	public sealed class ISCContentSharingPickerObserver_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public ISCContentSharingPickerObserver_Proxy() { }
		/// <summary>
		/// Observers are wrapped the same way as delegates: the pointer and ownership flag go in,
		/// and a wrapper typed as INativeObject comes out.
		/// </summary>
		public override INativeObject CreateObject (nint ptr, bool owns)  { return new SCContentSharingPickerObserverWrapper (ptr, owns); }
		public override string GetProtocolName () { return "SCContentSharingPickerObserver"; }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[ISCRecordingEditorDelegate_Proxy]
	public sealed class ISCRecordingEditorDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public ISCRecordingEditorDelegate_Proxy() { }
		/// <summary>
		/// The returned string must match the native protocol name exactly, since it is a literal
		/// and is not derived from the interface name at run time.
		/// </summary>
		public override INativeObject CreateObject (nint ptr, bool owns)  { return new SCRecordingEditorDelegateWrapper (ptr, owns); }
		public override string GetProtocolName () { return "SCRecordingEditorDelegate"; }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[ISCRecordingOutputDelegate_Proxy]
	public sealed class ISCRecordingOutputDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public ISCRecordingOutputDelegate_Proxy() { }
		/// <summary>
		/// Same wrapper pattern for the recording output delegate. The wrapper type name is the
		/// protocol name with Wrapper appended.
		/// </summary>
		public override INativeObject CreateObject (nint ptr, bool owns)  { return new SCRecordingOutputDelegateWrapper (ptr, owns); }
		public override string GetProtocolName () { return "SCRecordingOutputDelegate"; }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[ISCStreamDelegate_Proxy]
	public sealed class ISCStreamDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public ISCStreamDelegate_Proxy() { }
		/// <summary>
		/// Each protocol proxy's CreateObject allocates a fresh wrapper on every call and keeps no
		/// reference to it.
		/// </summary>
		public override INativeObject CreateObject (nint ptr, bool owns)  { return new SCStreamDelegateWrapper (ptr, owns); }
		public override string GetProtocolName () { return "SCStreamDelegate"; }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	/// <summary>
	/// Of the six protocol proxies here, five have a class-style counterpart further down that uses
	/// a prefixed class name. ISCStreamOutput is the one without such a counterpart in this group.
	/// </summary>
	[ISCStreamOutput_Proxy]
	public sealed class ISCStreamOutput_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public ISCStreamOutput_Proxy() { }
		/// <summary>
		/// SCStreamOutput is the only protocol name here without a Delegate or Observer suffix, yet
		/// it follows the same wrapper-plus-name pattern.
		/// </summary>
		public override INativeObject CreateObject (nint ptr, bool owns)  { return new SCStreamOutputWrapper (ptr, owns); }
		public override string GetProtocolName () { return "SCStreamOutput"; }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	/// <summary>
	/// From here on come the class-style proxies, 22 of them, each with the single-argument
	/// CreateObject and the gotSuper-false lookup.
	/// </summary>
	[SCClipBufferingOutput_Proxy]
	public sealed class SCClipBufferingOutput_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCClipBufferingOutput_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCClipBufferingOutput (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCClipBufferingOutput"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCClipBufferingOutputDelegate_Proxy]
	public sealed class SCClipBufferingOutputDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCClipBufferingOutputDelegate_Proxy() { }
		/// <summary>
		/// This class-style proxy and ISCClipBufferingOutputDelegate_Proxy above cover the same
		/// protocol in two ways. This one builds the managed class from a pointer alone and
		/// resolves a prefixed class name. The other builds a wrapper and returns the bare protocol
		/// name. Editing one does not update the other.
		/// </summary>
		public override NSObject CreateObject (nint ptr) { return new SCClipBufferingOutputDelegate (ptr);  }
		/// <summary>
		/// Prefixed form for the ScreenCaptureKit namespace. SCClipBufferingOutput, two proxies
		/// above, uses its bare name instead.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__ScreenCaptureKit_SCClipBufferingOutputDelegate"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCContentFilter_Proxy]
	public sealed class SCContentFilter_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCContentFilter_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCContentFilter (ptr);  }
		/// <summary>
		/// A concrete class: the native and managed names match, so the literal equals the type
		/// name.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCContentFilter"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCContentSharingPicker_Proxy]
	public sealed class SCContentSharingPicker_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCContentSharingPicker_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCContentSharingPicker (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCContentSharingPicker"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCContentSharingPickerConfiguration_Proxy]
	public sealed class SCContentSharingPickerConfiguration_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCContentSharingPickerConfiguration_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCContentSharingPickerConfiguration (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCContentSharingPickerConfiguration"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCContentSharingPickerObserver_Proxy]
	public sealed class SCContentSharingPickerObserver_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCContentSharingPickerObserver_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCContentSharingPickerObserver (ptr);  }
		/// <summary>
		/// The observer's class-style proxy takes the prefixed name, like the delegate proxies in
		/// this namespace. SCContentSharingPickerConfiguration just above uses its bare name.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__ScreenCaptureKit_SCContentSharingPickerObserver"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCDisplay_Proxy]
	public sealed class SCDisplay_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCDisplay_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCDisplay (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCDisplay"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCRecordingEditor_Proxy]
	public sealed class SCRecordingEditor_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCRecordingEditor_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCRecordingEditor (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCRecordingEditor"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCRecordingEditorDelegate_Proxy]
	public sealed class SCRecordingEditorDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCRecordingEditorDelegate_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCRecordingEditorDelegate (ptr);  }
		/// <summary>
		/// One of five prefixed lookups in ScreenCaptureKit, alongside the clip buffering, picker
		/// observer, recording output and stream delegates.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__ScreenCaptureKit_SCRecordingEditorDelegate"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCRecordingOutput_Proxy]
	public sealed class SCRecordingOutput_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCRecordingOutput_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCRecordingOutput (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCRecordingOutput"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCRecordingOutputConfiguration_Proxy]
	public sealed class SCRecordingOutputConfiguration_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCRecordingOutputConfiguration_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCRecordingOutputConfiguration (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCRecordingOutputConfiguration"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCRecordingOutputDelegate_Proxy]
	public sealed class SCRecordingOutputDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCRecordingOutputDelegate_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCRecordingOutputDelegate (ptr);  }
		/// <summary>
		/// The recording output delegate pairs with ISCRecordingOutputDelegate_Proxy above and
		/// resolves through the prefixed name.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__ScreenCaptureKit_SCRecordingOutputDelegate"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCRunningApplication_Proxy]
	public sealed class SCRunningApplication_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCRunningApplication_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCRunningApplication (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCRunningApplication"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCScreenshotConfiguration_Proxy]
	public sealed class SCScreenshotConfiguration_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCScreenshotConfiguration_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCScreenshotConfiguration (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCScreenshotConfiguration"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCScreenshotManager_Proxy]
	public sealed class SCScreenshotManager_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCScreenshotManager_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCScreenshotManager (ptr);  }
		/// <summary>
		/// Bare-name lookup for SCScreenshotManager. Its CreateObject accepts any native pointer
		/// passed in, with no check here.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCScreenshotManager"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCScreenshotOutput_Proxy]
	public sealed class SCScreenshotOutput_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCScreenshotOutput_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCScreenshotOutput (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCScreenshotOutput"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCShareableContent_Proxy]
	public sealed class SCShareableContent_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCShareableContent_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCShareableContent (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCShareableContent"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCShareableContentInfo_Proxy]
	public sealed class SCShareableContentInfo_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCShareableContentInfo_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCShareableContentInfo (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCShareableContentInfo"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCStream_Proxy]
	public sealed class SCStream_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCStream_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCStream (ptr);  }
		/// <summary>
		/// SCStream resolves by its bare name. Its delegate, two proxies below, uses the prefixed
		/// form.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCStream"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCStreamConfiguration_Proxy]
	public sealed class SCStreamConfiguration_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCStreamConfiguration_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCStreamConfiguration (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCStreamConfiguration"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCStreamDelegate_Proxy]
	public sealed class SCStreamDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCStreamDelegate_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCStreamDelegate (ptr);  }
		/// <summary>
		/// This is the last prefixed lookup in ScreenCaptureKit, following the platform prefix,
		/// namespace and type name pattern.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__ScreenCaptureKit_SCStreamDelegate"); }
	}
}
namespace ScreenCaptureKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCWindow_Proxy]
	public sealed class SCWindow_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCWindow_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCWindow (ptr);  }
		/// <summary>
		/// SCWindow closes the ScreenCaptureKit group with the standard bare-name lookup and
		/// gotSuper set to false.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCWindow"); }
	}
}
