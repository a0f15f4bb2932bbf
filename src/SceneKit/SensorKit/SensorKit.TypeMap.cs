/*
 * Maps each SensorKit managed wrapper type to its native Objective-C class, with one sealed proxy
 * attribute per type. Each proxy is applied to its own class and supplies two overrides.
 * CreateObject wraps a native handle in a new managed instance through the type's handle
 * constructor. GetClassHandle sets created to false and resolves the native class by name with
 * Class.GetHandle. The two generic wrappers throw from CreateObject instead of constructing, and
 * the reader delegate resolves a prefixed registered name rather than a plain class name; the
 * proxies share no state and need no call order.
 */
namespace SensorKit;

/// <summary>
/// The SuppressMessage attribute only silences the IDE1006 naming-style analyzer for this class.
/// The second attribute is the proxy class applied to itself, so the type being decorated and the
/// attribute instance found on it are the same class. Every other proxy in this namespace follows
/// this exact layout, so a change to this one usually has to be made to all of them.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRAcousticSettingsAccessibilityBackgroundSounds_Proxy]
public sealed class SRAcousticSettingsAccessibilityBackgroundSounds_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	/// <summary>
	/// The handle is a raw native pointer passed straight to the wrapper's handle constructor
	/// without any check here. Any handling of a zero or stale handle is left to that constructor.
	/// The declared return type is the NSObject base, so callers must cast to reach members of the
	/// concrete type.
	/// </summary>
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// Each call allocates a fresh wrapper, and the proxy keeps no cache. Two calls with the
		// same handle therefore give two distinct managed objects as far as this method is
		// concerned.
		return new SRAcousticSettingsAccessibilityBackgroundSounds (handle);
	}

	/// <summary>
	/// The method reads no instance state, so its result depends only on the class-name literal
	/// below. The ref parameter is an output in practice, because its incoming value is never read.
	/// </summary>
	public override nint GetClassHandle (ref bool created)
	{
		// This runs on the only path through the method, so callers always see false here whatever
		// they passed in.
		created = false;
		// The string is the only link to the native class, and the compiler does not check it
		// against the managed type. A rename on either side must be matched in this literal.
		return global::ObjCRuntime.Class.GetHandle ("SRAcousticSettingsAccessibilityBackgroundSounds");
	}
}

/// <summary>
/// This has the same shape as the proxy above; only the constructed managed type and the class-name
/// literal differ. The two must name the same native class, because nothing else in the proxy ties
/// them together.
/// </summary>
[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRAcousticSettingsAccessibilityHeadphoneAccommodations_Proxy]
public sealed class SRAcousticSettingsAccessibilityHeadphoneAccommodations_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRAcousticSettingsAccessibilityHeadphoneAccommodations (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		// The class name is looked up as a single literal, so the full long name must match the
		// native class exactly; a partial or shortened name would name a different class.
		return global::ObjCRuntime.Class.GetHandle ("SRAcousticSettingsAccessibilityHeadphoneAccommodations");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRAcousticSettingsMusicEQ_Proxy]
public sealed class SRAcousticSettingsMusicEQ_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The managed type name and the native name below are spelled identically, including the
		// EQ suffix. Objective-C class names are case-sensitive, so that casing has to stay the
		// same in the literal.
		return new SRAcousticSettingsMusicEQ (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		// The lookup is case-sensitive like every other Objective-C class-name lookup, so
		// "MusicEQ" and "MusicEq" would resolve different classes.
		return global::ObjCRuntime.Class.GetHandle ("SRAcousticSettingsMusicEQ");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRAmbientLightSample_Proxy]
public sealed class SRAmbientLightSample_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRAmbientLightSample (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRAmbientLightSample");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRApplicationUsage_Proxy]
public sealed class SRApplicationUsage_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The constructor receives only the handle, with no ownership flag, unlike the protocol
		// proxies, which take an owns argument.
		return new SRApplicationUsage (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRApplicationUsage");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRAudioLevel_Proxy]
public sealed class SRAudioLevel_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRAudioLevel (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRAudioLevel");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRDeletionRecord_Proxy]
public sealed class SRDeletionRecord_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	/// <summary>
	/// Like the other NSObject proxies, this builds the wrapper directly from the handle and does
	/// not first check that the handle's native class matches the class name in GetClassHandle.
	/// </summary>
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRDeletionRecord (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRDeletionRecord");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRDevice_Proxy]
public sealed class SRDevice_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRDevice (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRDevice");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRDeviceUsageReport_Proxy]
public sealed class SRDeviceUsageReport_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The usage-report proxies in this namespace (device, messages and phone) are separate
		// classes, each naming its own wrapper type. Changing one does not affect the others.
		return new SRDeviceUsageReport (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRDeviceUsageReport");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRElectrocardiogramData_Proxy]
public sealed class SRElectrocardiogramData_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	/// <summary>
	/// The three electrocardiogram types (data, sample and session) each have their own proxy, with
	/// constructor and class-name literal kept in step within each class.
	/// </summary>
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRElectrocardiogramData (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRElectrocardiogramData");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRElectrocardiogramSample_Proxy]
public sealed class SRElectrocardiogramSample_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRElectrocardiogramSample (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRElectrocardiogramSample");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRElectrocardiogramSession_Proxy]
public sealed class SRElectrocardiogramSession_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRElectrocardiogramSession (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRElectrocardiogramSession");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRFaceMetrics_Proxy]
public sealed class SRFaceMetrics_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRFaceMetrics (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRFaceMetrics");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRFaceMetricsExpression_Proxy]
public sealed class SRFaceMetricsExpression_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRFaceMetricsExpression (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRFaceMetricsExpression");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRFetchRequest_Proxy]
public sealed class SRFetchRequest_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRFetchRequest (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRFetchRequest");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRFetchResult_Proxy]
public sealed class SRFetchResult_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	/// <summary>
	/// This proxy only throws: a bare native handle cannot say which type argument the generic
	/// wrapper needs, so no closed generic type can be chosen. No instance is ever returned from
	/// this path.
	/// </summary>
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The exception is built with error code 4133 and a message that names the open generic
		// type. The backtick-1 suffix is the runtime notation for a type with one generic
		// parameter.
		throw global::ObjCRuntime.Runtime.CreateRuntimeException (4133, "Cannot construct an instance of the type 'SensorKit.SRFetchResult`1' from Objective-C because the type is generic.");
	}

	/// <summary>
	/// Class lookup still works for the generic wrapper, because the native class name has no type
	/// parameter. Only construction is refused.
	/// </summary>
	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRFetchResult");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRHeadphoneSettings_Proxy]
public sealed class SRHeadphoneSettings_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRHeadphoneSettings (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRHeadphoneSettings");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRHeadphoneSettingsHearingAssistance_Proxy]
public sealed class SRHeadphoneSettingsHearingAssistance_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRHeadphoneSettingsHearingAssistance (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRHeadphoneSettingsHearingAssistance");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRKeyboardMetrics_Proxy]
public sealed class SRKeyboardMetrics_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRKeyboardMetrics (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRKeyboardMetrics");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRKeyboardProbabilityMetric_Proxy]
public sealed class SRKeyboardProbabilityMetric_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// This throws for the same reason as the fetch-result proxy: the wrapper is generic over
		// one parameter, and a handle alone cannot supply that argument.
		throw global::ObjCRuntime.Runtime.CreateRuntimeException (4133, "Cannot construct an instance of the type 'SensorKit.SRKeyboardProbabilityMetric`1' from Objective-C because the type is generic.");
	}

	/// <summary>
	/// Resolving the class handle is unaffected by the generic wrapper, so this returns normally
	/// while CreateObject throws.
	/// </summary>
	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRKeyboardProbabilityMetric");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRMediaEvent_Proxy]
public sealed class SRMediaEvent_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRMediaEvent (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRMediaEvent");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRMessagesUsageReport_Proxy]
public sealed class SRMessagesUsageReport_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRMessagesUsageReport (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRMessagesUsageReport");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRNotificationUsage_Proxy]
public sealed class SRNotificationUsage_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRNotificationUsage (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRNotificationUsage");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRPhoneUsageReport_Proxy]
public sealed class SRPhoneUsageReport_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRPhoneUsageReport (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRPhoneUsageReport");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRPhotoplethysmogramAccelerometerSample_Proxy]
public sealed class SRPhotoplethysmogramAccelerometerSample_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The photoplethysmogram types are split into an accelerometer sample, an optical sample
		// and a general sample, each with its own proxy and matching class-name literal.
		return new SRPhotoplethysmogramAccelerometerSample (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRPhotoplethysmogramAccelerometerSample");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRPhotoplethysmogramOpticalSample_Proxy]
public sealed class SRPhotoplethysmogramOpticalSample_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRPhotoplethysmogramOpticalSample (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRPhotoplethysmogramOpticalSample");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRPhotoplethysmogramSample_Proxy]
public sealed class SRPhotoplethysmogramSample_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRPhotoplethysmogramSample (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRPhotoplethysmogramSample");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRSensorReader_Proxy]
public sealed class SRSensorReader_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRSensorReader (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRSensorReader");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRSensorReaderDelegate_Proxy]
public sealed class SRSensorReaderDelegate_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// This is the concrete delegate class rather than a plain native type, and it is built
		// from the handle the same way as the other wrappers.
		return new SRSensorReaderDelegate (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		// Unlike every other lookup in this namespace, this name is not the plain native class
		// name. It embeds a platform prefix, the managed namespace and the type name joined by
		// underscores, so renaming the managed delegate type or namespace changes which name this
		// has to carry.
		return global::ObjCRuntime.Class.GetHandle ("Microsoft_MacCatalyst__SensorKit_SRSensorReaderDelegate");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRSleepSession_Proxy]
public sealed class SRSleepSession_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRSleepSession (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRSleepSession");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRSourceDevice_Proxy]
public sealed class SRSourceDevice_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRSourceDevice (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRSourceDevice");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRSpeechExpression_Proxy]
public sealed class SRSpeechExpression_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRSpeechExpression (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRSpeechExpression");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRSpeechMetrics_Proxy]
public sealed class SRSpeechMetrics_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRSpeechMetrics (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRSpeechMetrics");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRSupplementalCategory_Proxy]
public sealed class SRSupplementalCategory_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The supplemental-category wrapper is constructed the same way as the sample and report
		// types; nothing here depends on what kind of data the native class holds.
		return new SRSupplementalCategory (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRSupplementalCategory");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRTextInputSession_Proxy]
public sealed class SRTextInputSession_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRTextInputSession (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRTextInputSession");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRVisit_Proxy]
public sealed class SRVisit_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRVisit (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRVisit");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRWebUsage_Proxy]
public sealed class SRWebUsage_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRWebUsage (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRWebUsage");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRWristDetection_Proxy]
public sealed class SRWristDetection_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRWristDetection (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRWristDetection");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRWristTemperature_Proxy]
public sealed class SRWristTemperature_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		// The wrist temperature sample and the wrist temperature session are distinct native
		// classes, and the proxy below keeps the session type separate.
		return new SRWristTemperature (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		return global::ObjCRuntime.Class.GetHandle ("SRWristTemperature");
	}
}

[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Managed types have keyword-conflicts resolved with a leading @" )]
[SRWristTemperatureSession_Proxy]
public sealed class SRWristTemperatureSession_Proxy : global::ObjCRuntime.NSObjectProxyAttribute
{
	public override global::Foundation.NSObject CreateObject (nint handle)
	{
		return new SRWristTemperatureSession (handle);
	}

	public override nint GetClassHandle (ref bool created)
	{
		created = false;
		// This is the last SensorKit proxy, and it uses the plain class name with created false
		// like all the non-delegate proxies above.
		return global::ObjCRuntime.Class.GetHandle ("SRWristTemperatureSession");
	}
}
