/*
 * Maps native objects to managed wrapper types for the Intents namespace. Each sealed class below
 * derives from ObjCRuntime.INativeObjectProxyAttribute, is applied as an attribute to itself, and
 * overrides CreateObject to build one specific wrapper type. Every CreateObject passes its nint af
 * and bool ag arguments unchanged, in that order, to the wrapper's two-argument constructor and
 * returns the new instance as an INativeObject. The classes hold no fields and share no state, so
 * calls can come in any number and any order, and each one yields an independent new wrapper. Each
 * proxy is named after its wrapper with a _Proxy suffix.
 */
namespace Intents {
	/// <summary>
	/// The proxy class is applied to itself as an attribute, so reading the custom attributes of
	/// this type yields an instance of this same class.
	/// </summary>
	[INGetRideStatusIntentResponseObserverWrapper_Proxy]
	public sealed class INGetRideStatusIntentResponseObserverWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Builds a new wrapper on every call and caches nothing, so two calls with the same af
		/// return two distinct objects.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INGetRideStatusIntentResponseObserverWrapper (af, ag); }
	}
	/// <summary>
	/// Like every proxy here, the attribute takes no arguments, so the only information it carries
	/// is its own type and its CreateObject override.
	/// </summary>
	[INGetUserCurrentRestaurantReservationBookingsIntentHandlingWrapper_Proxy]
	public sealed class INGetUserCurrentRestaurantReservationBookingsIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// af and ag reach the wrapper constructor exactly as given; this override adds no check of
		/// its own, so a zero af is passed on unchanged.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INGetUserCurrentRestaurantReservationBookingsIntentHandlingWrapper (af, ag); }
	}
	/// <summary>
	/// Sealed, so CreateObject cannot be overridden again and this proxy always produces exactly
	/// the wrapper named in its body.
	/// </summary>
	[INGetVisualCodeIntentHandlingWrapper_Proxy]
	public sealed class INGetVisualCodeIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The declared return type is the INativeObject interface, so callers see the wrapper only
		/// through that interface unless they cast.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INGetVisualCodeIntentHandlingWrapper (af, ag); }
	}
	[INHangUpCallIntentHandlingWrapper_Proxy]
	public sealed class INHangUpCallIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The constructor call is resolved statically, so renaming the wrapper or changing its
		/// (nint, bool) constructor breaks this line at compile time.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INHangUpCallIntentHandlingWrapper (af, ag); }
	}
	/// <summary>
	/// Same shape as the intent-handling proxies; only the constructed type differs.
	/// </summary>
	[INIntentHandlerProvidingWrapper_Proxy]
	public sealed class INIntentHandlerProvidingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// No exception handling surrounds the constructor call, so anything the wrapper
		/// constructor throws propagates straight out of CreateObject.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INIntentHandlerProvidingWrapper (af, ag); }
	}
	[INListCarsIntentHandlingWrapper_Proxy]
	public sealed class INListCarsIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The order af then ag must match the constructor, and swapping them would not compile
		/// because nint and bool do not convert implicitly into each other.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INListCarsIntentHandlingWrapper (af, ag); }
	}
	/// <summary>
	/// Each proxy pairs with exactly one wrapper, and the pairing is fixed by the single type named
	/// in CreateObject.
	/// </summary>
	[INListRideOptionsIntentHandlingWrapper_Proxy]
	public sealed class INListRideOptionsIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The method reads no state of the proxy, so its result depends only on af and ag.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INListRideOptionsIntentHandlingWrapper (af, ag); }
	}
	/// <summary>
	/// Domain-handling proxies use the identical pattern as single-intent ones: CreateObject does
	/// not inspect af to choose among several types.
	/// </summary>
	[INMessagesDomainHandlingWrapper_Proxy]
	public sealed class INMessagesDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Whatever af holds, the object returned here is an INMessagesDomainHandlingWrapper,
		/// because the type is fixed at compile time.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INMessagesDomainHandlingWrapper (af, ag); }
	}
	[INNotebookDomainHandlingWrapper_Proxy]
	public sealed class INNotebookDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// A one-line override with no side effects beyond constructing the wrapper; it registers
		/// nothing and stores nothing.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INNotebookDomainHandlingWrapper (af, ag); }
	}
	/// <summary>
	/// The workout proxies each build their own wrapper and share no base beyond
	/// INativeObjectProxyAttribute.
	/// </summary>
	[INPauseWorkoutIntentHandlingWrapper_Proxy]
	public sealed class INPauseWorkoutIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// ag is forwarded as the second argument exactly as received; no default value is ever
		/// substituted.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INPauseWorkoutIntentHandlingWrapper (af, ag); }
	}
	[INPayBillIntentHandlingWrapper_Proxy]
	public sealed class INPayBillIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The body is a single return of a new object, so CreateObject never returns null.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INPayBillIntentHandlingWrapper (af, ag); }
	}
	[INPaymentsDomainHandlingWrapper_Proxy]
	public sealed class INPaymentsDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Sealing and the lack of fields mean one attribute instance can serve repeated calls
		/// without carrying anything over between them.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INPaymentsDomainHandlingWrapper (af, ag); }
	}
	[INPhotosDomainHandlingWrapper_Proxy]
	public sealed class INPhotosDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Same forwarding as above: af first, ag second, with the result typed as INativeObject.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INPhotosDomainHandlingWrapper (af, ag); }
	}
	[INPlayMediaIntentHandlingWrapper_Proxy]
	public sealed class INPlayMediaIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Each call allocates a fresh wrapper, so reference equality between two results is never
		/// true.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INPlayMediaIntentHandlingWrapper (af, ag); }
	}
	[INRadioDomainHandlingWrapper_Proxy]
	public sealed class INRadioDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The constructed type is named once, here; changing which wrapper a proxy produces means
		/// editing only this expression.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INRadioDomainHandlingWrapper (af, ag); }
	}
	[INRequestPaymentIntentHandlingWrapper_Proxy]
	public sealed class INRequestPaymentIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// No conversion is applied to af: the nint goes through at its native width.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INRequestPaymentIntentHandlingWrapper (af, ag); }
	}
	[INRequestRideIntentHandlingWrapper_Proxy]
	public sealed class INRequestRideIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Returns immediately after construction; no further setup is done on the wrapper here.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INRequestRideIntentHandlingWrapper (af, ag); }
	}
	[INResumeWorkoutIntentHandlingWrapper_Proxy]
	public sealed class INResumeWorkoutIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// As with the pause-workout proxy, the wrapper is built from af and ag alone.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INResumeWorkoutIntentHandlingWrapper (af, ag); }
	}
	[INRidesharingDomainHandlingWrapper_Proxy]
	public sealed class INRidesharingDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Behaves like the other domain-handling proxies: one fixed wrapper type, arguments passed
		/// through unchanged.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INRidesharingDomainHandlingWrapper (af, ag); }
	}
	[INSaveProfileInCarIntentHandlingWrapper_Proxy]
	public sealed class INSaveProfileInCarIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The car-profile proxies here and below differ only in the wrapper they construct, not in
		/// how they call it.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSaveProfileInCarIntentHandlingWrapper (af, ag); }
	}
	[INSearchCallHistoryIntentHandlingWrapper_Proxy]
	public sealed class INSearchCallHistoryIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// CreateObject takes no lock and touches no shared data, since there is none in this
		/// class.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSearchCallHistoryIntentHandlingWrapper (af, ag); }
	}
	[INSearchForAccountsIntentHandlingWrapper_Proxy]
	public sealed class INSearchForAccountsIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The bool ag is not examined; whether it is true or false, the same constructor is
		/// called.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSearchForAccountsIntentHandlingWrapper (af, ag); }
	}
	[INSearchForBillsIntentHandlingWrapper_Proxy]
	public sealed class INSearchForBillsIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Like the others, this produces a new INativeObject from af and ag.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSearchForBillsIntentHandlingWrapper (af, ag); }
	}
	[INSearchForMediaIntentHandlingWrapper_Proxy]
	public sealed class INSearchForMediaIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The wrapper type constructed here is the only behavior this proxy adds to its base
		/// attribute.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSearchForMediaIntentHandlingWrapper (af, ag); }
	}
	[INSearchForMessagesIntentHandlingWrapper_Proxy]
	public sealed class INSearchForMessagesIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Paired with the send-message proxy below; each builds its own separate wrapper type.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSearchForMessagesIntentHandlingWrapper (af, ag); }
	}
	[INSearchForNotebookItemsIntentHandlingWrapper_Proxy]
	public sealed class INSearchForNotebookItemsIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The returned object is typed as INativeObject even though its concrete type is always
		/// INSearchForNotebookItemsIntentHandlingWrapper.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSearchForNotebookItemsIntentHandlingWrapper (af, ag); }
	}
	[INSearchForPhotosIntentHandlingWrapper_Proxy]
	public sealed class INSearchForPhotosIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// A zero af is still passed on and a wrapper is still constructed; this method never
		/// short-circuits.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSearchForPhotosIntentHandlingWrapper (af, ag); }
	}
	[INSendMessageIntentHandlingWrapper_Proxy]
	public sealed class INSendMessageIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Two-argument construction with no overload choice; the argument types fix the
		/// constructor used.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSendMessageIntentHandlingWrapper (af, ag); }
	}
	[INSendPaymentIntentHandlingWrapper_Proxy]
	public sealed class INSendPaymentIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Forwards arguments in the same order as every other proxy, so the arguments can be read
		/// the same way in all of them.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSendPaymentIntentHandlingWrapper (af, ag); }
	}
	[INSendRideFeedbackIntentHandlingWrapper_Proxy]
	public sealed class INSendRideFeedbackIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSendRideFeedbackIntentHandlingWrapper (af, ag); }
	}
	[INSetAudioSourceInCarIntentHandlingWrapper_Proxy]
	public sealed class INSetAudioSourceInCarIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The in-car settings proxies from here on follow the identical forwarding pattern.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetAudioSourceInCarIntentHandlingWrapper (af, ag); }
	}
	[INSetCarLockStatusIntentHandlingWrapper_Proxy]
	public sealed class INSetCarLockStatusIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetCarLockStatusIntentHandlingWrapper (af, ag); }
	}
	[INSetClimateSettingsInCarIntentHandlingWrapper_Proxy]
	public sealed class INSetClimateSettingsInCarIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Nothing distinguishes climate from defroster proxies apart from the constructed type.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetClimateSettingsInCarIntentHandlingWrapper (af, ag); }
	}
	[INSetDefrosterSettingsInCarIntentHandlingWrapper_Proxy]
	public sealed class INSetDefrosterSettingsInCarIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetDefrosterSettingsInCarIntentHandlingWrapper (af, ag); }
	}
	[INSetMessageAttributeIntentHandlingWrapper_Proxy]
	public sealed class INSetMessageAttributeIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetMessageAttributeIntentHandlingWrapper (af, ag); }
	}
	[INSetProfileInCarIntentHandlingWrapper_Proxy]
	public sealed class INSetProfileInCarIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Produces a fresh profile wrapper per call, independent of earlier calls.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetProfileInCarIntentHandlingWrapper (af, ag); }
	}
	[INSetRadioStationIntentHandlingWrapper_Proxy]
	public sealed class INSetRadioStationIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetRadioStationIntentHandlingWrapper (af, ag); }
	}
	[INSetSeatSettingsInCarIntentHandlingWrapper_Proxy]
	public sealed class INSetSeatSettingsInCarIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetSeatSettingsInCarIntentHandlingWrapper (af, ag); }
	}
	[INSetTaskAttributeIntentHandlingWrapper_Proxy]
	public sealed class INSetTaskAttributeIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Like every proxy, this method has no conditional path: it always constructs and returns.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSetTaskAttributeIntentHandlingWrapper (af, ag); }
	}
	[INShareFocusStatusIntentHandlingWrapper_Proxy]
	public sealed class INShareFocusStatusIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INShareFocusStatusIntentHandlingWrapper (af, ag); }
	}
	[INSnoozeTasksIntentHandlingWrapper_Proxy]
	public sealed class INSnoozeTasksIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSnoozeTasksIntentHandlingWrapper (af, ag); }
	}
	/// <summary>
	/// Handled the same way even though the wrapper's name lacks an IntentHandling or
	/// DomainHandling part.
	/// </summary>
	[INSpeakableWrapper_Proxy]
	public sealed class INSpeakableWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// af and ag go into INSpeakableWrapper unchanged, exactly as for the intent wrappers.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INSpeakableWrapper (af, ag); }
	}
	[INStartAudioCallIntentHandlingWrapper_Proxy]
	public sealed class INStartAudioCallIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INStartAudioCallIntentHandlingWrapper (af, ag); }
	}
	[INStartCallIntentHandlingWrapper_Proxy]
	public sealed class INStartCallIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The audio-call and video-call proxies around this one each construct their own wrapper;
		/// none delegates to another.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INStartCallIntentHandlingWrapper (af, ag); }
	}
	[INStartPhotoPlaybackIntentHandlingWrapper_Proxy]
	public sealed class INStartPhotoPlaybackIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INStartPhotoPlaybackIntentHandlingWrapper (af, ag); }
	}
	[INStartVideoCallIntentHandlingWrapper_Proxy]
	public sealed class INStartVideoCallIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INStartVideoCallIntentHandlingWrapper (af, ag); }
	}
	[INStartWorkoutIntentHandlingWrapper_Proxy]
	public sealed class INStartWorkoutIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Returns a new INStartWorkoutIntentHandlingWrapper from af and ag, with no validation.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INStartWorkoutIntentHandlingWrapper (af, ag); }
	}
	[INTransferMoneyIntentHandlingWrapper_Proxy]
	public sealed class INTransferMoneyIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INTransferMoneyIntentHandlingWrapper (af, ag); }
	}
	[INUnsendMessagesIntentHandlingWrapper_Proxy]
	public sealed class INUnsendMessagesIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INUnsendMessagesIntentHandlingWrapper (af, ag); }
	}
	[INUpdateMediaAffinityIntentHandlingWrapper_Proxy]
	public sealed class INUpdateMediaAffinityIntentHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// The result is never reused; each call returns a new object.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INUpdateMediaAffinityIntentHandlingWrapper (af, ag); }
	}
	[INVisualCodeDomainHandlingWrapper_Proxy]
	public sealed class INVisualCodeDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INVisualCodeDomainHandlingWrapper (af, ag); }
	}
	/// <summary>
	/// Last proxy in this namespace; another wrapper would need its own sealed class of this same
	/// shape, applied to itself.
	/// </summary>
	[INWorkoutsDomainHandlingWrapper_Proxy]
	public sealed class INWorkoutsDomainHandlingWrapper_Proxy : ObjCRuntime.INativeObjectProxyAttribute {
		/// <summary>
		/// Forwards af and ag, in order, to the workouts domain wrapper constructor.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag) { return new INWorkoutsDomainHandlingWrapper (af, ag); }
	}
} /* Intents */
