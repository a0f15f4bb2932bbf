/*
 * Registers proxies for ScreenTime, SecurityUI, SensitiveContentAnalysis and SensorKit types, in
 * the same two shapes used elsewhere. Class proxies build the managed type from a native pointer
 * and look up the Objective-C class by its bare name. One protocol proxy, for
 * SRSensorReaderDelegate, wraps a pointer with an ownership flag and returns the protocol name.
 * Every class proxy here sets gotSuper to false, and none uses a prefixed class name.
 */
namespace ScreenTime {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[STScreenTimeConfiguration_Proxy]
	public sealed class STScreenTimeConfiguration_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public STScreenTimeConfiguration_Proxy() { }
		/// <summary>
		/// Worked case: CreateObject(p) returns new STScreenTimeConfiguration(p), and the lookup
		/// passes "STScreenTimeConfiguration" to Class.GetHandle.
		/// </summary>
		public override NSObject CreateObject (nint ptr) { return new STScreenTimeConfiguration (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("STScreenTimeConfiguration"); }
	}
}
namespace ScreenTime {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[STScreenTimeConfigurationObserver_Proxy]
	public sealed class STScreenTimeConfigurationObserver_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public STScreenTimeConfigurationObserver_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new STScreenTimeConfigurationObserver (ptr);  }
		/// <summary>
		/// Although this is an observer type, it resolves by its bare name and not by the prefixed
		/// form that SceneKit and ScreenCaptureKit delegate and observer types use.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("STScreenTimeConfigurationObserver"); }
	}
}
namespace ScreenTime {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[STWebHistory_Proxy]
	public sealed class STWebHistory_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public STWebHistory_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new STWebHistory (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("STWebHistory"); }
	}
}
namespace ScreenTime {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[STWebpageController_Proxy]
	public sealed class STWebpageController_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public STWebpageController_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new STWebpageController (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("STWebpageController"); }
	}
}
namespace SecurityUI {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SFCertificatePresentation_Proxy]
	public sealed class SFCertificatePresentation_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SFCertificatePresentation_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SFCertificatePresentation (ptr);  }
		/// <summary>
		/// SecurityUI has a single proxy, and it follows the unchanged class pattern.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SFCertificatePresentation"); }
	}
}
namespace SensitiveContentAnalysis {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCSensitivityAnalysis_Proxy]
	public sealed class SCSensitivityAnalysis_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCSensitivityAnalysis_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCSensitivityAnalysis (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCSensitivityAnalysis"); }
	}
}
namespace SensitiveContentAnalysis {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SCSensitivityAnalyzer_Proxy]
	public sealed class SCSensitivityAnalyzer_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SCSensitivityAnalyzer_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SCSensitivityAnalyzer (ptr);  }
		/// <summary>
		/// Both SensitiveContentAnalysis proxies share the SC prefix with ScreenCaptureKit types
		/// but live in their own namespace, so the short names do not clash.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SCSensitivityAnalyzer"); }
	}
}
namespace SensorKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[ISRSensorReaderDelegate_Proxy]
	public sealed class ISRSensorReaderDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public ISRSensorReaderDelegate_Proxy() { }
		/// <summary>
		/// The owns flag reaches SRSensorReaderDelegateWrapper exactly as received. Unlike most
		/// ScreenCaptureKit protocols, this one has no class-style counterpart in this group.
		/// </summary>
		public override INativeObject CreateObject (nint ptr, bool owns)  { return new SRSensorReaderDelegateWrapper (ptr, owns); }
		public override string GetProtocolName () { return "SRSensorReaderDelegate"; }
	}
}
namespace SensorKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SRAcousticSettings_Proxy]
	public sealed class SRAcousticSettings_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SRAcousticSettings_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SRAcousticSettings (ptr);  }
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SRAcousticSettings"); }
	}
}
namespace SensorKit {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using ObjCRuntime;
	using Foundation;

	[SRAcousticSettingsAccessibility_Proxy]
	public sealed class SRAcousticSettingsAccessibility_Proxy : ObjCRuntime.NSObjectProxyAttribute {
		public SRAcousticSettingsAccessibility_Proxy() { }
		public override NSObject CreateObject (nint ptr) { return new SRAcousticSettingsAccessibility (ptr);  }
		/// <summary>
		/// SRAcousticSettingsAccessibility closes the group with the standard bare-name lookup.
		/// </summary>
		public override nint GetClassHandle (ref bool gotSuper) { gotSuper = false; return Class.GetHandle ("SRAcousticSettingsAccessibility"); }
	}
}
