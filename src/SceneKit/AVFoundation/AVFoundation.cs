/*
 * Maps AVFoundation's Objective-C classes to their managed types, with one sealed attribute class
 * for each native class. Each class derives from NSObjectProxyAttribute, is tagged with itself as
 * an attribute, and overrides the same two members. GetClassHandle looks up the native class by
 * its registered name through Class.GetHandle. CreateObject wraps a raw object handle in a new
 * instance of the matching managed type, using that type's handle constructor. The classes hold no
 * fields, so these calls can be made in any order and any number of times.
 */
using System;
using CoreFoundation;
using Foundation;
using ObjCRuntime;
using Metal;
using CoreGraphics;
using Vision;
using Speech;
using ImageIO;
using AVFoundation;
using StoreKit;
using System.Runtime.Versioning;
namespace AVFoundation {
	/// <summary>
	/// The attribute names the class it sits on, a pattern every class below repeats, so renaming a
	/// proxy class means renaming its attribute as well.
	/// </summary>
	[AVAggregateAssetDownloadTask_Proxy]
	public sealed class AVAggregateAssetDownloadTask_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// Builds a new AVAggregateAssetDownloadTask around the given pointer on every call. No
		/// check is made on the handle here, so a zero or unrelated pointer goes straight to the
		/// constructor and gets whatever handling that constructor gives it.
		/// </summary>
		public override NSObject CreateObject (nint handle){
			return new AVAggregateAssetDownloadTask (handle);
		}
		/// <summary>
		/// Sets created to false on every call and returns the handle of the native class named by
		/// the string. The string literal, not the C# type name, decides which Objective-C class is
		/// found, so the two are kept separate and can differ.
		/// </summary>
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAggregateAssetDownloadTask");
		}
	}
	/// <summary>
	/// Shows the rule each entry follows: the name passed to Class.GetHandle and the type built in
	/// CreateObject refer to the same class, so here "AVAsset" pairs with new AVAsset (handle).
	/// Changing one without the other would hand out the wrong managed type for the class that was
	/// looked up.
	/// </summary>
	[AVAsset_Proxy]
	public sealed class AVAsset_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAsset (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAsset");
		}
	}
	[AVAssetCache_Proxy]
	public sealed class AVAssetCache_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetCache (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetCache");
		}
	}
	[AVAssetDownloadConfiguration_Proxy]
	public sealed class AVAssetDownloadConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetDownloadConfiguration (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetDownloadConfiguration");
		}
	}
	[AVAssetDownloadContentConfiguration_Proxy]
	public sealed class AVAssetDownloadContentConfiguration_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetDownloadContentConfiguration (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetDownloadContentConfiguration");
		}
	}
	/// <summary>
	/// Unlike the framework classes around it, this delegate proxy looks up a prefixed registered
	/// name rather than the bare AVAssetDownloadDelegate name. CreateObject still builds the plain
	/// managed AVAssetDownloadDelegate type.
	/// </summary>
	[AVAssetDownloadDelegate_Proxy]
	public sealed class AVAssetDownloadDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetDownloadDelegate (handle);
		}
		public override nint GetClassHandle (ref bool created){
			// The lookup string must match the registered name character for character, including
			// the double underscore after the prefix, or Class.GetHandle will not resolve this
			// class.
			created = false; return Class.GetHandle ("Microsoft_MacCatalyst__AVFoundation_AVAssetDownloadDelegate");
		}
	}
	[AVAssetDownloadStorageManagementPolicy_Proxy]
	public sealed class AVAssetDownloadStorageManagementPolicy_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetDownloadStorageManagementPolicy (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetDownloadStorageManagementPolicy");
		}
	}
	[AVAssetDownloadStorageManager_Proxy]
	public sealed class AVAssetDownloadStorageManager_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetDownloadStorageManager (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetDownloadStorageManager");
		}
	}
	[AVAssetDownloadTask_Proxy]
	public sealed class AVAssetDownloadTask_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetDownloadTask (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetDownloadTask");
		}
	}
	/// <summary>
	/// The managed type spells the acronym Url while the native class spells it URL, so this is one
	/// of the entries where the type name and the lookup string differ in more than the suffix.
	/// </summary>
	[AVAssetDownloadUrlSession_Proxy]
	public sealed class AVAssetDownloadUrlSession_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetDownloadUrlSession (handle);
		}
		public override nint GetClassHandle (ref bool created){
			// Keeps the native casing AVAssetDownloadURLSession because Objective-C class names
			// are case-sensitive. Copying the managed spelling here would look up a name that is
			// not this class.
			created = false; return Class.GetHandle ("AVAssetDownloadURLSession");
		}
	}
	[AVAssetExportSession_Proxy]
	public sealed class AVAssetExportSession_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetExportSession (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetExportSession");
		}
	}
	[AVAssetExportSessionResumptionState_Proxy]
	public sealed class AVAssetExportSessionResumptionState_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetExportSessionResumptionState (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetExportSessionResumptionState");
		}
	}
	[AVAssetImageGenerator_Proxy]
	public sealed class AVAssetImageGenerator_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetImageGenerator (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetImageGenerator");
		}
	}
	[AVAssetPlaybackAssistant_Proxy]
	public sealed class AVAssetPlaybackAssistant_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetPlaybackAssistant (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetPlaybackAssistant");
		}
	}
	/// <summary>
	/// The reader and its output types that follow each get their own proxy, even where they appear
	/// related, because every native class is resolved and wrapped separately by its exact name.
	/// </summary>
	[AVAssetReader_Proxy]
	public sealed class AVAssetReader_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReader (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReader");
		}
	}
	[AVAssetReaderAudioMixOutput_Proxy]
	public sealed class AVAssetReaderAudioMixOutput_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReaderAudioMixOutput (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReaderAudioMixOutput");
		}
	}
	[AVAssetReaderOutput_Proxy]
	public sealed class AVAssetReaderOutput_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReaderOutput (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReaderOutput");
		}
	}
	/// <summary>
	/// Follows the same pairing as the others: the caption adaptor's lookup string and its
	/// constructed type name match exactly, with no prefix or casing change.
	/// </summary>
	[AVAssetReaderOutputCaptionAdaptor_Proxy]
	public sealed class AVAssetReaderOutputCaptionAdaptor_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReaderOutputCaptionAdaptor (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReaderOutputCaptionAdaptor");
		}
	}
	[AVAssetReaderOutputMetadataAdaptor_Proxy]
	public sealed class AVAssetReaderOutputMetadataAdaptor_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReaderOutputMetadataAdaptor (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReaderOutputMetadataAdaptor");
		}
	}
	[AVAssetReaderSampleReferenceOutput_Proxy]
	public sealed class AVAssetReaderSampleReferenceOutput_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReaderSampleReferenceOutput (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReaderSampleReferenceOutput");
		}
	}
	[AVAssetReaderTrackOutput_Proxy]
	public sealed class AVAssetReaderTrackOutput_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReaderTrackOutput (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReaderTrackOutput");
		}
	}
	[AVAssetReaderVideoCompositionOutput_Proxy]
	public sealed class AVAssetReaderVideoCompositionOutput_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetReaderVideoCompositionOutput (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetReaderVideoCompositionOutput");
		}
	}
	[AVAssetResourceLoader_Proxy]
	public sealed class AVAssetResourceLoader_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetResourceLoader (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetResourceLoader");
		}
	}
	/// <summary>
	/// This is the second delegate entry in the file, handled like the download delegate: the
	/// managed type is AVAssetResourceLoaderDelegate, but the native lookup uses a prefixed name.
	/// </summary>
	[AVAssetResourceLoaderDelegate_Proxy]
	public sealed class AVAssetResourceLoaderDelegate_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetResourceLoaderDelegate (handle);
		}
		public override nint GetClassHandle (ref bool created){
			// The prefix, including the namespace segment AVFoundation, is part of the registered
			// name itself, so it stays in the literal even though the surrounding code already
			// sits in that namespace.
			created = false; return Class.GetHandle ("Microsoft_MacCatalyst__AVFoundation_AVAssetResourceLoaderDelegate");
		}
	}
	[AVAssetResourceLoadingContentInformationRequest_Proxy]
	public sealed class AVAssetResourceLoadingContentInformationRequest_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetResourceLoadingContentInformationRequest (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetResourceLoadingContentInformationRequest");
		}
	}
	[AVAssetResourceLoadingDataRequest_Proxy]
	public sealed class AVAssetResourceLoadingDataRequest_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetResourceLoadingDataRequest (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetResourceLoadingDataRequest");
		}
	}
	[AVAssetResourceLoadingRequest_Proxy]
	public sealed class AVAssetResourceLoadingRequest_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetResourceLoadingRequest (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetResourceLoadingRequest");
		}
	}
	[AVAssetResourceLoadingRequestor_Proxy]
	public sealed class AVAssetResourceLoadingRequestor_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetResourceLoadingRequestor (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetResourceLoadingRequestor");
		}
	}
	[AVAssetResourceRenewalRequest_Proxy]
	public sealed class AVAssetResourceRenewalRequest_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetResourceRenewalRequest (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetResourceRenewalRequest");
		}
	}
	[AVAssetSegmentReport_Proxy]
	public sealed class AVAssetSegmentReport_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetSegmentReport (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetSegmentReport");
		}
	}
	[AVAssetSegmentReportSampleInformation_Proxy]
	public sealed class AVAssetSegmentReportSampleInformation_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetSegmentReportSampleInformation (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetSegmentReportSampleInformation");
		}
	}
	[AVAssetSegmentTrackReport_Proxy]
	public sealed class AVAssetSegmentTrackReport_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetSegmentTrackReport (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetSegmentTrackReport");
		}
	}
	/// <summary>
	/// AVAssetTrack and the track-related types after it (group, plan, segment) each map one native
	/// name to one managed constructor, with nothing shared between the entries.
	/// </summary>
	[AVAssetTrack_Proxy]
	public sealed class AVAssetTrack_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetTrack (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetTrack");
		}
	}
	[AVAssetTrackGroup_Proxy]
	public sealed class AVAssetTrackGroup_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetTrackGroup (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetTrackGroup");
		}
	}
	[AVAssetTrackPlan_Proxy]
	public sealed class AVAssetTrackPlan_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetTrackPlan (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetTrackPlan");
		}
	}
	[AVAssetTrackSegment_Proxy]
	public sealed class AVAssetTrackSegment_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetTrackSegment (handle);
		}
		public override nint GetClassHandle (ref bool created){
			created = false; return Class.GetHandle ("AVAssetTrackSegment");
		}
	}
	/// <summary>
	/// This is the last proxy in the file and follows the usual form: the native name and the
	/// managed type are both AVAssetVariant.
	/// </summary>
	[AVAssetVariant_Proxy]
	public sealed class AVAssetVariant_Proxy : NSObjectProxyAttribute {
		public override NSObject CreateObject (nint handle){
			return new AVAssetVariant (handle);
		}
		public override nint GetClassHandle (ref bool created){
			// Like every GetClassHandle here, this resets created to false before returning, so
			// the caller never sees a value left over from an earlier call.
			created = false; return Class.GetHandle ("AVAssetVariant");
		}
	}
}
