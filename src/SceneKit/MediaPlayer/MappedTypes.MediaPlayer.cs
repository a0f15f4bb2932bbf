/*
 * Maps native objects to MediaPlayer wrappers: each CreateObject passes af and ag to one fixed
 * constructor.
 */
namespace MediaPlayer {
	[MPMediaPickerControllerDelegateWrapper_Proxy]
	public sealed class MPMediaPickerControllerDelegateWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MPMediaPickerControllerDelegateWrapper (af, ag); }
	}
	[MPMediaPlaybackWrapper_Proxy]
	public sealed class MPMediaPlaybackWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Builds a new playback wrapper per call, with no caching.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new MPMediaPlaybackWrapper (af, ag); }
	}
} /* MediaPlayer */
