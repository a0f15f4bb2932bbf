/*
 * Links native Objective-C AVFoundation classes to their managed wrapper types through sealed
 * subclasses of NSObjectProxyAttribute, one for each wrapper. Every class has the same two
 * overrides. CreateObject takes a raw native pointer and returns a new managed wrapper built
 * around it. GetClassHandle clears its ref flag to false and returns the Objective-C class handle
 * looked up by a name string. The two methods share no state and can be called in any order. The
 * lookup string matches the managed type name except in three places: the sync-device delegate
 * uses a prefixed registered name, and the two HLS metric events spell HLS in capitals natively.
 */
using System;
using System.Runtime.CompilerServices;

using ObjCRuntime;
using Foundation;
using CoreGraphics;
using CoreMedia;
using CoreAudioKit;
using CoreFoundation;
using AudioToolbox;
using AudioUnit;
using AVFoundation;
using CoreAnimation;

namespace AVFoundation {
	/// <summary>
	/// Pairs the managed AVDelegatingPlaybackCoordinatorSeekCommand wrapper with the native class
	/// of the same name. The later proxies in this namespace follow this same two-method pattern.
	/// </summary>
	[AVDelegatingPlaybackCoordinatorSeekCommand_Proxy]
	public sealed class AVDelegatingPlaybackCoordinatorSeekCommand_Proxy : NSObjectProxyAttribute
	{
		/// <summary>
		/// The class declares no fields and the constructor sets none, so one instance can answer
		/// any number of CreateObject and GetClassHandle calls without them affecting each other.
		/// </summary>
		public AVDelegatingPlaybackCoordinatorSeekCommand_Proxy ()
		{
		}
		
		/// <summary>
		/// Wraps the native pointer af in a new AVDelegatingPlaybackCoordinatorSeekCommand. Nothing
		/// here checks af, so a zero pointer goes straight to the wrapper's constructor. A new
		/// wrapper is made on every call, even when the same pointer is passed twice.
		/// </summary>
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVDelegatingPlaybackCoordinatorSeekCommand (af);
		}

		/// <summary>
		/// The result comes only from the name lookup below, whatever value af held on entry.
		/// </summary>
		public override IntPtr GetClassHandle (ref bool af)
		{
			// Set before the lookup, so the caller reads false afterwards even if it passed true
			// in.
			af = false;
			// The string has to match the native class name exactly. The managed type name plays
			// no part in the lookup, so renaming the C# type leaves this handle unchanged.
			return Class.GetHandle ("AVDelegatingPlaybackCoordinatorSeekCommand");
		}
	}

	/// <summary>
	/// Pairs AVDepthData with the native class of the same name. Pointer in, new wrapper out, with
	/// no caching between calls.
	/// </summary>
	[AVDepthData_Proxy]
	public sealed class AVDepthData_Proxy : NSObjectProxyAttribute
	{
		public AVDepthData_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVDepthData (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVDepthData");
		}
	}

	/// <summary>
	/// Pairs AVExposureBiasRange with its same-named native class. The ref flag comes back false
	/// here as well.
	/// </summary>
	[AVExposureBiasRange_Proxy]
	public sealed class AVExposureBiasRange_Proxy : NSObjectProxyAttribute
	{
		public AVExposureBiasRange_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVExposureBiasRange (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVExposureBiasRange");
		}
	}

	/// <summary>
	/// Pairs AVExtendedNoteOnEvent with the native class whose name is spelled identically in the
	/// lookup string.
	/// </summary>
	[AVExtendedNoteOnEvent_Proxy]
	public sealed class AVExtendedNoteOnEvent_Proxy : NSObjectProxyAttribute
	{
		public AVExtendedNoteOnEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVExtendedNoteOnEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVExtendedNoteOnEvent");
		}
	}

	/// <summary>
	/// Pairs AVExtendedTempoEvent with its native counterpart. CreateObject does not validate the
	/// pointer it forwards.
	/// </summary>
	[AVExtendedTempoEvent_Proxy]
	public sealed class AVExtendedTempoEvent_Proxy : NSObjectProxyAttribute
	{
		public AVExtendedTempoEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVExtendedTempoEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVExtendedTempoEvent");
		}
	}

	/// <summary>
	/// Pairs AVExternalStorageDevice with the native class of the same name.
	/// </summary>
	[AVExternalStorageDevice_Proxy]
	public sealed class AVExternalStorageDevice_Proxy : NSObjectProxyAttribute
	{
		public AVExternalStorageDevice_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVExternalStorageDevice (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVExternalStorageDevice");
		}
	}

	/// <summary>
	/// Pairs AVExternalStorageDeviceDiscoverySession with its native class. The long name must
	/// match character for character in GetClassHandle.
	/// </summary>
	[AVExternalStorageDeviceDiscoverySession_Proxy]
	public sealed class AVExternalStorageDeviceDiscoverySession_Proxy : NSObjectProxyAttribute
	{
		public AVExternalStorageDeviceDiscoverySession_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVExternalStorageDeviceDiscoverySession (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVExternalStorageDeviceDiscoverySession");
		}
	}

	/// <summary>
	/// Pairs AVExternalSyncDevice with the native class of the same name. Its delegate proxy below
	/// is the one case that uses a different registered name.
	/// </summary>
	[AVExternalSyncDevice_Proxy]
	public sealed class AVExternalSyncDevice_Proxy : NSObjectProxyAttribute
	{
		public AVExternalSyncDevice_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVExternalSyncDevice (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVExternalSyncDevice");
		}
	}

	/// <summary>
	/// Pairs the managed AVExternalSyncDeviceDelegate type with a native class whose lookup name
	/// differs from the managed type name.
	/// </summary>
	[AVExternalSyncDeviceDelegate_Proxy]
	public sealed class AVExternalSyncDeviceDelegate_Proxy : NSObjectProxyAttribute
	{
		public AVExternalSyncDeviceDelegate_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			// Wraps af the same way as the other proxies. Only the class-name lookup below
			// differs.
			return new AVExternalSyncDeviceDelegate (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			// The lookup uses a prefixed, namespace-qualified name instead of the bare type name.
			// Changing it to "AVExternalSyncDeviceDelegate" would look up a different native
			// class.
			return Class.GetHandle ("Microsoft_MacCatalyst__AVFoundation_AVExternalSyncDeviceDelegate");
		}
	}

	/// <summary>
	/// Pairs AVExternalSyncDeviceDiscoverySession with the native class of the same name.
	/// </summary>
	[AVExternalSyncDeviceDiscoverySession_Proxy]
	public sealed class AVExternalSyncDeviceDiscoverySession_Proxy : NSObjectProxyAttribute
	{
		public AVExternalSyncDeviceDiscoverySession_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVExternalSyncDeviceDiscoverySession (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVExternalSyncDeviceDiscoverySession");
		}
	}

	/// <summary>
	/// Pairs AVFragmentedAsset with its same-named native class.
	/// </summary>
	[AVFragmentedAsset_Proxy]
	public sealed class AVFragmentedAsset_Proxy : NSObjectProxyAttribute
	{
		public AVFragmentedAsset_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVFragmentedAsset (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVFragmentedAsset");
		}
	}

	/// <summary>
	/// Pairs AVFragmentedAssetMinder with its native counterpart by exact name.
	/// </summary>
	[AVFragmentedAssetMinder_Proxy]
	public sealed class AVFragmentedAssetMinder_Proxy : NSObjectProxyAttribute
	{
		public AVFragmentedAssetMinder_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVFragmentedAssetMinder (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVFragmentedAssetMinder");
		}
	}

	/// <summary>
	/// Pairs AVFragmentedAssetTrack with the native class of the same name.
	/// </summary>
	[AVFragmentedAssetTrack_Proxy]
	public sealed class AVFragmentedAssetTrack_Proxy : NSObjectProxyAttribute
	{
		public AVFragmentedAssetTrack_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVFragmentedAssetTrack (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVFragmentedAssetTrack");
		}
	}

	/// <summary>
	/// Pairs AVFragmentedMovie with its same-named native class. The flag and lookup steps match
	/// those of the asset proxies above.
	/// </summary>
	[AVFragmentedMovie_Proxy]
	public sealed class AVFragmentedMovie_Proxy : NSObjectProxyAttribute
	{
		public AVFragmentedMovie_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVFragmentedMovie (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVFragmentedMovie");
		}
	}

	/// <summary>
	/// Pairs AVFragmentedMovieMinder with the native class of the same name.
	/// </summary>
	[AVFragmentedMovieMinder_Proxy]
	public sealed class AVFragmentedMovieMinder_Proxy : NSObjectProxyAttribute
	{
		public AVFragmentedMovieMinder_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVFragmentedMovieMinder (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVFragmentedMovieMinder");
		}
	}

	/// <summary>
	/// Pairs AVFragmentedMovieTrack with its native counterpart.
	/// </summary>
	[AVFragmentedMovieTrack_Proxy]
	public sealed class AVFragmentedMovieTrack_Proxy : NSObjectProxyAttribute
	{
		public AVFragmentedMovieTrack_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVFragmentedMovieTrack (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVFragmentedMovieTrack");
		}
	}

	/// <summary>
	/// Pairs AVFrameRateRange with the native class of the same name. A new wrapper is made for
	/// every pointer passed in.
	/// </summary>
	[AVFrameRateRange_Proxy]
	public sealed class AVFrameRateRange_Proxy : NSObjectProxyAttribute
	{
		public AVFrameRateRange_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVFrameRateRange (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVFrameRateRange");
		}
	}

	/// <summary>
	/// Pairs AVMediaDataStorage with its same-named native class.
	/// </summary>
	[AVMediaDataStorage_Proxy]
	public sealed class AVMediaDataStorage_Proxy : NSObjectProxyAttribute
	{
		public AVMediaDataStorage_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMediaDataStorage (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMediaDataStorage");
		}
	}

	/// <summary>
	/// Pairs AVMediaPresentationSelector with the native class of the same name.
	/// </summary>
	[AVMediaPresentationSelector_Proxy]
	public sealed class AVMediaPresentationSelector_Proxy : NSObjectProxyAttribute
	{
		public AVMediaPresentationSelector_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMediaPresentationSelector (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMediaPresentationSelector");
		}
	}

	/// <summary>
	/// Pairs AVMediaPresentationSetting with its native counterpart by exact name.
	/// </summary>
	[AVMediaPresentationSetting_Proxy]
	public sealed class AVMediaPresentationSetting_Proxy : NSObjectProxyAttribute
	{
		public AVMediaPresentationSetting_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMediaPresentationSetting (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMediaPresentationSetting");
		}
	}

	/// <summary>
	/// Pairs AVMediaSelection with the native class of the same name.
	/// </summary>
	[AVMediaSelection_Proxy]
	public sealed class AVMediaSelection_Proxy : NSObjectProxyAttribute
	{
		public AVMediaSelection_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMediaSelection (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMediaSelection");
		}
	}

	/// <summary>
	/// Pairs AVMediaSelectionGroup with its same-named native class.
	/// </summary>
	[AVMediaSelectionGroup_Proxy]
	public sealed class AVMediaSelectionGroup_Proxy : NSObjectProxyAttribute
	{
		public AVMediaSelectionGroup_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMediaSelectionGroup (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMediaSelectionGroup");
		}
	}

	/// <summary>
	/// Pairs AVMediaSelectionOption with the native class of the same name.
	/// </summary>
	[AVMediaSelectionOption_Proxy]
	public sealed class AVMediaSelectionOption_Proxy : NSObjectProxyAttribute
	{
		public AVMediaSelectionOption_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMediaSelectionOption (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMediaSelectionOption");
		}
	}

	/// <summary>
	/// Pairs AVMetadataBodyObject with its native class. The metadata object proxies that follow
	/// all use bare, identical names.
	/// </summary>
	[AVMetadataBodyObject_Proxy]
	public sealed class AVMetadataBodyObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataBodyObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataBodyObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataBodyObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataCatBodyObject with the native class of the same name.
	/// </summary>
	[AVMetadataCatBodyObject_Proxy]
	public sealed class AVMetadataCatBodyObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataCatBodyObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataCatBodyObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataCatBodyObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataCatHeadObject with its same-named native class.
	/// </summary>
	[AVMetadataCatHeadObject_Proxy]
	public sealed class AVMetadataCatHeadObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataCatHeadObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataCatHeadObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataCatHeadObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataCinematicVideoMetadataObject with the native class of the same name.
	/// </summary>
	[AVMetadataCinematicVideoMetadataObject_Proxy]
	public sealed class AVMetadataCinematicVideoMetadataObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataCinematicVideoMetadataObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataCinematicVideoMetadataObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataCinematicVideoMetadataObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataDogBodyObject with its native counterpart.
	/// </summary>
	[AVMetadataDogBodyObject_Proxy]
	public sealed class AVMetadataDogBodyObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataDogBodyObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataDogBodyObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataDogBodyObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataDogHeadObject with the native class of the same name.
	/// </summary>
	[AVMetadataDogHeadObject_Proxy]
	public sealed class AVMetadataDogHeadObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataDogHeadObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataDogHeadObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataDogHeadObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataFaceObject with its same-named native class.
	/// </summary>
	[AVMetadataFaceObject_Proxy]
	public sealed class AVMetadataFaceObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataFaceObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataFaceObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataFaceObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataFocusTrackedObject with the native class of the same name.
	/// </summary>
	[AVMetadataFocusTrackedObject_Proxy]
	public sealed class AVMetadataFocusTrackedObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataFocusTrackedObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataFocusTrackedObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataFocusTrackedObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataGroup with its native counterpart by exact name.
	/// </summary>
	[AVMetadataGroup_Proxy]
	public sealed class AVMetadataGroup_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataGroup_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataGroup (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataGroup");
		}
	}

	/// <summary>
	/// Pairs AVMetadataHumanBodyObject with the native class of the same name.
	/// </summary>
	[AVMetadataHumanBodyObject_Proxy]
	public sealed class AVMetadataHumanBodyObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataHumanBodyObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataHumanBodyObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataHumanBodyObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataHumanFullBodyObject with its same-named native class. It is kept separate
	/// from the body proxy above because the lookup strings differ.
	/// </summary>
	[AVMetadataHumanFullBodyObject_Proxy]
	public sealed class AVMetadataHumanFullBodyObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataHumanFullBodyObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataHumanFullBodyObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataHumanFullBodyObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataItem with the native class of the same name.
	/// </summary>
	[AVMetadataItem_Proxy]
	public sealed class AVMetadataItem_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataItem_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataItem (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataItem");
		}
	}

	/// <summary>
	/// Pairs AVMetadataItemFilter with its same-named native class.
	/// </summary>
	[AVMetadataItemFilter_Proxy]
	public sealed class AVMetadataItemFilter_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataItemFilter_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataItemFilter (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataItemFilter");
		}
	}

	/// <summary>
	/// Pairs AVMetadataItemValueRequest with the native class of the same name.
	/// </summary>
	[AVMetadataItemValueRequest_Proxy]
	public sealed class AVMetadataItemValueRequest_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataItemValueRequest_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataItemValueRequest (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataItemValueRequest");
		}
	}

	/// <summary>
	/// Pairs AVMetadataMachineReadableCodeObject with its native counterpart.
	/// </summary>
	[AVMetadataMachineReadableCodeObject_Proxy]
	public sealed class AVMetadataMachineReadableCodeObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataMachineReadableCodeObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataMachineReadableCodeObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataMachineReadableCodeObject");
		}
	}

	/// <summary>
	/// Pairs the AVMetadataObject wrapper with its same-named native class. Subtype proxies above
	/// get their own entries instead of going through this one.
	/// </summary>
	[AVMetadataObject_Proxy]
	public sealed class AVMetadataObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataObject");
		}
	}

	/// <summary>
	/// Pairs AVMetadataSalientObject with the native class of the same name.
	/// </summary>
	[AVMetadataSalientObject_Proxy]
	public sealed class AVMetadataSalientObject_Proxy : NSObjectProxyAttribute
	{
		public AVMetadataSalientObject_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetadataSalientObject (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetadataSalientObject");
		}
	}

	/// <summary>
	/// Pairs AVMetricContentKeyRequestEvent with its same-named native class.
	/// </summary>
	[AVMetricContentKeyRequestEvent_Proxy]
	public sealed class AVMetricContentKeyRequestEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricContentKeyRequestEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricContentKeyRequestEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricContentKeyRequestEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricDownloadSummaryEvent with the native class of the same name.
	/// </summary>
	[AVMetricDownloadSummaryEvent_Proxy]
	public sealed class AVMetricDownloadSummaryEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricDownloadSummaryEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricDownloadSummaryEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricDownloadSummaryEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricErrorEvent with its native counterpart.
	/// </summary>
	[AVMetricErrorEvent_Proxy]
	public sealed class AVMetricErrorEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricErrorEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricErrorEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricErrorEvent");
		}
	}

	/// <summary>
	/// Pairs the AVMetricEvent wrapper with the native class of the same name.
	/// </summary>
	[AVMetricEvent_Proxy]
	public sealed class AVMetricEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricEventStream with its same-named native class.
	/// </summary>
	[AVMetricEventStream_Proxy]
	public sealed class AVMetricEventStream_Proxy : NSObjectProxyAttribute
	{
		public AVMetricEventStream_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricEventStream (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricEventStream");
		}
	}

	/// <summary>
	/// Pairs the managed AVMetricHlsMediaSegmentRequestEvent with a native class whose name differs
	/// only in the case of HLS.
	/// </summary>
	[AVMetricHlsMediaSegmentRequestEvent_Proxy]
	public sealed class AVMetricHlsMediaSegmentRequestEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricHlsMediaSegmentRequestEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricHlsMediaSegmentRequestEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			// The native name is spelled with capital HLS while the wrapper uses Hls. Copying the
			// managed spelling into this string would name a different class.
			return Class.GetHandle ("AVMetricHLSMediaSegmentRequestEvent");
		}
	}

	/// <summary>
	/// Pairs the managed AVMetricHlsPlaylistRequestEvent with a native class whose name capitalizes
	/// HLS.
	/// </summary>
	[AVMetricHlsPlaylistRequestEvent_Proxy]
	public sealed class AVMetricHlsPlaylistRequestEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricHlsPlaylistRequestEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricHlsPlaylistRequestEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			// As with the segment request event, the lookup keeps the capitalized HLS spelling
			// rather than the wrapper's Hls.
			return Class.GetHandle ("AVMetricHLSPlaylistRequestEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricMediaRendition with the native class of the same name.
	/// </summary>
	[AVMetricMediaRendition_Proxy]
	public sealed class AVMetricMediaRendition_Proxy : NSObjectProxyAttribute
	{
		public AVMetricMediaRendition_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricMediaRendition (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricMediaRendition");
		}
	}

	/// <summary>
	/// Pairs AVMetricMediaResourceRequestEvent with its same-named native class.
	/// </summary>
	[AVMetricMediaResourceRequestEvent_Proxy]
	public sealed class AVMetricMediaResourceRequestEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricMediaResourceRequestEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricMediaResourceRequestEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricMediaResourceRequestEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlaybackModeSwitchEvent with the native class of the same name.
	/// </summary>
	[AVMetricPlaybackModeSwitchEvent_Proxy]
	public sealed class AVMetricPlaybackModeSwitchEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlaybackModeSwitchEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlaybackModeSwitchEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlaybackModeSwitchEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemInitialLikelyToKeepUpEvent with its native class. It is a separate
	/// entry from the non-initial event below, with its own lookup string.
	/// </summary>
	[AVMetricPlayerItemInitialLikelyToKeepUpEvent_Proxy]
	public sealed class AVMetricPlayerItemInitialLikelyToKeepUpEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemInitialLikelyToKeepUpEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemInitialLikelyToKeepUpEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemInitialLikelyToKeepUpEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemLikelyToKeepUpEvent with the native class of the same name.
	/// </summary>
	[AVMetricPlayerItemLikelyToKeepUpEvent_Proxy]
	public sealed class AVMetricPlayerItemLikelyToKeepUpEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemLikelyToKeepUpEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemLikelyToKeepUpEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemLikelyToKeepUpEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemPlaybackSummaryEvent with its same-named native class.
	/// </summary>
	[AVMetricPlayerItemPlaybackSummaryEvent_Proxy]
	public sealed class AVMetricPlayerItemPlaybackSummaryEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemPlaybackSummaryEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemPlaybackSummaryEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemPlaybackSummaryEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemRateChangeEvent with the native class of the same name.
	/// </summary>
	[AVMetricPlayerItemRateChangeEvent_Proxy]
	public sealed class AVMetricPlayerItemRateChangeEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemRateChangeEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemRateChangeEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemRateChangeEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemSeekDidCompleteEvent with its native counterpart. It is distinct
	/// from the seek event proxy that follows.
	/// </summary>
	[AVMetricPlayerItemSeekDidCompleteEvent_Proxy]
	public sealed class AVMetricPlayerItemSeekDidCompleteEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemSeekDidCompleteEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemSeekDidCompleteEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemSeekDidCompleteEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemSeekEvent with the native class of the same name.
	/// </summary>
	[AVMetricPlayerItemSeekEvent_Proxy]
	public sealed class AVMetricPlayerItemSeekEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemSeekEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemSeekEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemSeekEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemStallEvent with its same-named native class.
	/// </summary>
	[AVMetricPlayerItemStallEvent_Proxy]
	public sealed class AVMetricPlayerItemStallEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemStallEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemStallEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemStallEvent");
		}
	}

	/// <summary>
	/// Pairs AVMetricPlayerItemVariantSwitchEvent with the native class of the same name. Like
	/// every proxy here, it clears the flag and looks the class up by exact string.
	/// </summary>
	[AVMetricPlayerItemVariantSwitchEvent_Proxy]
	public sealed class AVMetricPlayerItemVariantSwitchEvent_Proxy : NSObjectProxyAttribute
	{
		public AVMetricPlayerItemVariantSwitchEvent_Proxy ()
		{
		}
		
		public override NSObject CreateObject (IntPtr af)
		{
			return new AVMetricPlayerItemVariantSwitchEvent (af);
		}

		public override IntPtr GetClassHandle (ref bool af)
		{
			af = false;
			return Class.GetHandle ("AVMetricPlayerItemVariantSwitchEvent");
		}
	}
}
