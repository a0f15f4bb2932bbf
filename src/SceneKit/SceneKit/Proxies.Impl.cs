/*
 * Maps each SceneKit managed type to its native Objective-C class, with one sealed
 * NSObjectProxyAttribute subclass per type and 25 in all. Each proxy answers two questions:
 * CreateObject builds the managed object around a raw native pointer, and GetClassHandle resolves
 * the native class by name through Class.GetHandle. Most classes are looked up by their bare type
 * name. Six of them, such as SCNProgramDelegate, SCNSceneRenderer and SCNShadable, use a longer
 * underscore-joined name made of a platform prefix, the namespace and the type name. Every proxy
 * here sets gotSuper to false and holds no state, so instances are interchangeable and the two
 * methods may be called in any order.
 */
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	/// <summary>
	/// The class is marked with its own attribute type, so reading custom attributes off
	/// SCNProgram_Proxy itself yields an instance of it. The same self-marking repeats on every
	/// proxy below, and renaming a class means renaming its attribute use in the same step.
	/// </summary>
	[SCNProgram_Proxy]
	public sealed class SCNProgram_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		/// <summary>
		/// The bare [SCNProgram_Proxy] attribute syntax above invokes this public parameterless
		/// constructor. Giving it parameters would make that attribute use fail to compile unless
		/// matching arguments were added there too.
		/// </summary>
		public SCNProgram_Proxy() { }
		/// <summary>
		/// Passes the native pointer straight to SCNProgram's nint constructor and returns the
		/// result typed as NSObject. Nothing is checked here, so a zero pointer reaches that
		/// constructor unchanged.
		/// </summary>
		public override NSObject CreateObject (nint ptr) { return new SCNProgram (ptr);  }
		/// <summary>
		/// gotSuper is a ref parameter that is overwritten before the lookup, so whatever value the
		/// caller passed in is ignored. The looked-up name matches the managed type name exactly.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNProgram"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNProgramDelegate_Proxy]
	public sealed class SCNProgramDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNProgramDelegate_Proxy() { }
		/// <summary>
		/// Delegate types are built the same way as concrete classes, through a single-argument
		/// constructor taking the pointer. Only the class-name lookup on the next line differs.
		/// </summary>
		public override NSObject CreateObject (nint ptr) { return new SCNProgramDelegate (ptr);  }
		/// <summary>
		/// Unlike the bare-name lookups around it, this name is the prefixed form: a platform
		/// prefix, a double underscore, the namespace, a single underscore, then the type name. The
		/// string is a literal, so it does not follow a rename of the managed type or namespace.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNProgramDelegate"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNPyramid_Proxy]
	public sealed class SCNPyramid_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNPyramid_Proxy() { }
		/// <summary>
		/// Worked case: for a native pointer p, CreateObject(p) returns new SCNPyramid(p), and
		/// GetClassHandle(ref flag) leaves flag false and returns Class.GetHandle("SCNPyramid").
		/// </summary>
		public override NSObject CreateObject (nint ptr) { return new SCNPyramid (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNPyramid"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNReferenceNode_Proxy]
	public sealed class SCNReferenceNode_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNReferenceNode_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNReferenceNode (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNReferenceNode"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNRenderer_Proxy]
	public sealed class SCNRenderer_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNRenderer_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNRenderer (ptr);  }
		/// <summary>
		/// SCNRenderer resolves by its bare name, while SCNSceneRenderer further down uses the
		/// prefixed form. The two strings follow different rules and must not be swapped when
		/// editing.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNRenderer"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNReplicatorConstraint_Proxy]
	public sealed class SCNReplicatorConstraint_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNReplicatorConstraint_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNReplicatorConstraint (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNReplicatorConstraint"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNScene_Proxy]
	public sealed class SCNScene_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNScene_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNScene (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNScene"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNSceneExportDelegate_Proxy]
	public sealed class SCNSceneExportDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNSceneExportDelegate_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNSceneExportDelegate (ptr);  }
		/// <summary>
		/// Same prefixed pattern as SCNProgramDelegate: namespace SceneKit, type
		/// SCNSceneExportDelegate, joined after the platform prefix.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNSceneExportDelegate"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNSceneRenderer_Proxy]
	public sealed class SCNSceneRenderer_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNSceneRenderer_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNSceneRenderer (ptr);  }
		/// <summary>
		/// SCNSceneRenderer is constructed with new like the concrete types, yet its native name
		/// carries the prefix. Here the managed and native names therefore differ.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNSceneRenderer"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNSceneRendererDelegate_Proxy]
	public sealed class SCNSceneRendererDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNSceneRendererDelegate_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNSceneRendererDelegate (ptr);  }
		/// <summary>
		/// The renderer delegate follows the delegate rule and uses the prefixed name, in contrast
		/// to SCNSceneSource just below.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNSceneRendererDelegate"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNSceneSource_Proxy]
	public sealed class SCNSceneSource_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNSceneSource_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNSceneSource (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNSceneSource"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNShadable_Proxy]
	public sealed class SCNShadable_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNShadable_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNShadable (ptr);  }
		/// <summary>
		/// SCNShadable also takes the prefixed name even though its name has no Delegate suffix.
		/// The suffix is not what decides which form a lookup uses; each string is written out per
		/// type.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNShadable"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNShape_Proxy]
	public sealed class SCNShape_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNShape_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNShape (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNShape"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNSkinner_Proxy]
	public sealed class SCNSkinner_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNSkinner_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNSkinner (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNSkinner"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNSliderConstraint_Proxy]
	public sealed class SCNSliderConstraint_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNSliderConstraint_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNSliderConstraint (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNSliderConstraint"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNSphere_Proxy]
	public sealed class SCNSphere_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNSphere_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNSphere (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNSphere"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNTechnique_Proxy]
	public sealed class SCNTechnique_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNTechnique_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNTechnique (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNTechnique"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNTechniqueSupport_Proxy]
	public sealed class SCNTechniqueSupport_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNTechniqueSupport_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNTechniqueSupport (ptr);  }
		/// <summary>
		/// SCNTechniqueSupport is the last prefixed lookup in this namespace block. All the
		/// remaining SceneKit proxies resolve bare names.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNTechniqueSupport"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNText_Proxy]
	public sealed class SCNText_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNText_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNText (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNText"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNTimingFunction_Proxy]
	public sealed class SCNTimingFunction_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNTimingFunction_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNTimingFunction (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNTimingFunction"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNTorus_Proxy]
	public sealed class SCNTorus_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNTorus_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNTorus (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNTorus"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNTransaction_Proxy]
	public sealed class SCNTransaction_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNTransaction_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNTransaction (ptr);  }
		/// <summary>
		/// SCNTransaction is handled exactly like the geometry and constraint types, with the
		/// pointer in and the bare class name out.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNTransaction"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNTransformConstraint_Proxy]
	public sealed class SCNTransformConstraint_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNTransformConstraint_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNTransformConstraint (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNTransformConstraint"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNTube_Proxy]
	public sealed class SCNTube_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNTube_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNTube (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNTube"); }
	}
}
namespace SceneKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCNView_Proxy]
	public sealed class SCNView_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCNView_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCNView (ptr);  }
		/// <summary>
		/// SCNView is the last proxy in this namespace. Its nested appearance type has its own
		/// proxy in the SceneKit__SCNView namespace, and that proxy reports gotSuper differently.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCNView"); }
	}
}
