#nullable enable

namespace UIKit {
	/// <summary>
	/// The class is applied to itself as an attribute, which compiles because the base type derives
	/// from System.Attribute and the public parameterless constructor below is accessible.
	/// </summary>
	[INSTextStorageObserving_Proxy]
	public sealed class INSTextStorageObserving_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public INSTextStorageObserving_Proxy () { }
		/// <summary>
		/// af and ag go to the wrapper constructor unchanged and in the same order; no check is
		/// made, so a zero af reaches NSTextStorageObservingWrapper as is.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new NSTextStorageObservingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "NSTextStorageObserving";
		}
	}
	/// <summary>
	/// Same shape as the class above, for "NSTextViewportLayoutControllerDelegate"; the wrapper
	/// built below is that protocol name with Wrapper appended.
	/// </summary>
	[INSTextViewportLayoutControllerDelegate_Proxy]
	public sealed class INSTextViewportLayoutControllerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public INSTextViewportLayoutControllerDelegate_Proxy () { }
		/// <summary>
		/// Each call runs new, so two calls with the same af and ag yield two distinct
		/// NSTextViewportLayoutControllerDelegateWrapper objects; nothing is cached here.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new NSTextViewportLayoutControllerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "NSTextViewportLayoutControllerDelegate";
		}
	}
	/// <summary>
	/// Being sealed, this class fixes both overrides, so nothing can derive from it to return
	/// another wrapper type for "NSTextViewportRenderingSurface".
	/// </summary>
	[INSTextViewportRenderingSurface_Proxy]
	public sealed class INSTextViewportRenderingSurface_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public INSTextViewportRenderingSurface_Proxy () { }
		/// <summary>
		/// The return type is INativeObject, so NSTextViewportRenderingSurfaceWrapper must convert
		/// to it implicitly for this line to compile.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new NSTextViewportRenderingSurfaceWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "NSTextViewportRenderingSurface";
		}
	}
	[INSTextViewportRenderingSurfaceKey_Proxy]
	public sealed class INSTextViewportRenderingSurfaceKey_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public INSTextViewportRenderingSurfaceKey_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new NSTextViewportRenderingSurfaceKeyWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// "NSTextViewportRenderingSurfaceKey" differs from the previous class's literal only
			// by the Key suffix, so the two strings must be kept apart when edited.
			return "NSTextViewportRenderingSurfaceKey";
		}
	}
	[IUIAccelerometerDelegate_Proxy]
	public sealed class IUIAccelerometerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAccelerometerDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIAccelerometerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIAccelerometerDelegate";
		}
	}
	/// <summary>
	/// The constructor is empty and the class has no fields, so every
	/// IUIAccessibilityContainerDataTable_Proxy instance returns the same name and builds the same
	/// wrapper type.
	/// </summary>
	[IUIAccessibilityContainerDataTable_Proxy]
	public sealed class IUIAccessibilityContainerDataTable_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAccessibilityContainerDataTable_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIAccessibilityContainerDataTableWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIAccessibilityContainerDataTable";
		}
	}
	[IUIAccessibilityContainerDataTableCell_Proxy]
	public sealed class IUIAccessibilityContainerDataTableCell_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAccessibilityContainerDataTableCell_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIAccessibilityContainerDataTableCellWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// "UIAccessibilityContainerDataTableCell" extends the previous literal with Cell; each
			// class returns only its own string, so the two never share a wrapper type.
			return "UIAccessibilityContainerDataTableCell";
		}
	}
	[IUIAccessibilityContentSizeCategoryImageAdjusting_Proxy]
	public sealed class IUIAccessibilityContentSizeCategoryImageAdjusting_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAccessibilityContentSizeCategoryImageAdjusting_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIAccessibilityContentSizeCategoryImageAdjustingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// GetProtocolName reads no state and returns a constant, so calling it before or after
			// CreateObject gives the same string either way.
			return "UIAccessibilityContentSizeCategoryImageAdjusting";
		}
	}
	[IUIAccessibilityIdentification_Proxy]
	public sealed class IUIAccessibilityIdentification_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAccessibilityIdentification_Proxy () { }
		/// <summary>
		/// CreateObject is an override, so the base type declares it virtual or abstract; here it
		/// only constructs UIAccessibilityIdentificationWrapper from af and ag.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIAccessibilityIdentificationWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIAccessibilityIdentification";
		}
	}
	[IUIAccessibilityReadingContent_Proxy]
	public sealed class IUIAccessibilityReadingContent_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAccessibilityReadingContent_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// No try block surrounds the construction, so any exception from the
			// UIAccessibilityReadingContentWrapper constructor passes straight to the caller of
			// CreateObject.
			return new UIAccessibilityReadingContentWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIAccessibilityReadingContent";
		}
	}
	[IUIActionSheetDelegate_Proxy]
	public sealed class IUIActionSheetDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIActionSheetDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// ag is a bool passed through untouched; this method neither reads nor alters it
			// before handing it to UIActionSheetDelegateWrapper.
			return new UIActionSheetDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIActionSheetDelegate";
		}
	}
	[IUIActivityItemsConfigurationProviding_Proxy]
	public sealed class IUIActivityItemsConfigurationProviding_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIActivityItemsConfigurationProviding_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIActivityItemsConfigurationProvidingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIActivityItemsConfigurationProviding";
		}
	}
	/// <summary>
	/// Pairs with the Providing class above; only the last word of the name differs, and each
	/// builds its own wrapper type from af and ag.
	/// </summary>
	[IUIActivityItemsConfigurationReading_Proxy]
	public sealed class IUIActivityItemsConfigurationReading_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIActivityItemsConfigurationReading_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIActivityItemsConfigurationReadingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIActivityItemsConfigurationReading";
		}
	}
	[IUIActivityItemSource_Proxy]
	public sealed class IUIActivityItemSource_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIActivityItemSource_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// Under #nullable enable the INativeObject return is non-nullable, and a new
			// expression never yields null, so that holds on every call.
			return new UIActivityItemSourceWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIActivityItemSource";
		}
	}
	[IUIAdaptivePresentationControllerDelegate_Proxy]
	public sealed class IUIAdaptivePresentationControllerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAdaptivePresentationControllerDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// The new wrapper is returned at once and this class keeps no reference to it.
			return new UIAdaptivePresentationControllerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIAdaptivePresentationControllerDelegate";
		}
	}
	[IUIAlertViewDelegate_Proxy]
	public sealed class IUIAlertViewDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAlertViewDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIAlertViewDelegateWrapper (af, ag);
		}
		/// <summary>
		/// The override takes no arguments and touches no fields, so it can be called on any
		/// instance of IUIAlertViewDelegate_Proxy at any time.
		/// </summary>
		public override string GetProtocolName () {
			return "UIAlertViewDelegate";
		}
	}
	/// <summary>
	/// "UIAppearance" has no Delegate or DataSource suffix, yet the same rule still applies and
	/// gives UIAppearanceWrapper.
	/// </summary>
	[IUIAppearance_Proxy]
	public sealed class IUIAppearance_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAppearance_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIAppearanceWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIAppearance";
		}
	}
	[IUIAppearanceContainer_Proxy]
	public sealed class IUIAppearanceContainer_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIAppearanceContainer_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// UIAppearanceContainer differs from the previous entry by one word; swapping this
			// line with the UIAppearanceWrapper line would mismatch name and wrapper.
			return new UIAppearanceContainerWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIAppearanceContainer";
		}
	}
	[IUIApplicationDelegate_Proxy]
	public sealed class IUIApplicationDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIApplicationDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// af is a nint, a pointer-sized integer, so its width follows the process: 64 bits in
			// a 64-bit process and 32 in a 32-bit one.
			return new UIApplicationDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIApplicationDelegate";
		}
	}
	/// <summary>
	/// The attribute on this line names the class being declared, the same self-tag that every
	/// class in this file carries.
	/// </summary>
	[IUIBarPositioning_Proxy]
	public sealed class IUIBarPositioning_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIBarPositioning_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIBarPositioningWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIBarPositioning";
		}
	}
	[IUIBarPositioningDelegate_Proxy]
	public sealed class IUIBarPositioningDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIBarPositioningDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIBarPositioningDelegateWrapper (af, ag);
		}
		/// <summary>
		/// Returns "UIBarPositioningDelegate", the previous class's "UIBarPositioning" plus
		/// Delegate; each protocol string appears once in this file.
		/// </summary>
		public override string GetProtocolName () {
			return "UIBarPositioningDelegate";
		}
	}
	[IUICalendarSelectionMultiDateDelegate_Proxy]
	public sealed class IUICalendarSelectionMultiDateDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICalendarSelectionMultiDateDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// The MultiDate, SingleDate and WeekOfYear classes share the UICalendarSelection
			// prefix; this one forwards af and ag to the MultiDate wrapper.
			return new UICalendarSelectionMultiDateDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICalendarSelectionMultiDateDelegate";
		}
	}
	[IUICalendarSelectionSingleDateDelegate_Proxy]
	public sealed class IUICalendarSelectionSingleDateDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICalendarSelectionSingleDateDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICalendarSelectionSingleDateDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The SingleDate in this literal must match the SingleDate wrapper built in
			// CreateObject just above.
			return "UICalendarSelectionSingleDateDelegate";
		}
	}
	[IUICalendarSelectionWeekOfYearDelegate_Proxy]
	public sealed class IUICalendarSelectionWeekOfYearDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICalendarSelectionWeekOfYearDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// Builds UICalendarSelectionWeekOfYearDelegateWrapper; af and ag arrive in that order
			// and leave in that order.
			return new UICalendarSelectionWeekOfYearDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICalendarSelectionWeekOfYearDelegate";
		}
	}
	/// <summary>
	/// Sealed with no extra members, this class adds nothing to ProtocolProxyAttribute beyond the
	/// two overrides for "UICalendarViewDelegate".
	/// </summary>
	[IUICalendarViewDelegate_Proxy]
	public sealed class IUICalendarViewDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICalendarViewDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICalendarViewDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICalendarViewDelegate";
		}
	}
	[IUICGFloatTraitDefinition_Proxy]
	public sealed class IUICGFloatTraitDefinition_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICGFloatTraitDefinition_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICGFloatTraitDefinitionWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The literal keeps CG in capitals exactly as in IUICGFloatTraitDefinition_Proxy,
			// following the drop-I-and-_Proxy rule.
			return "UICGFloatTraitDefinition";
		}
	}
	[IUICloudSharingControllerDelegate_Proxy]
	public sealed class IUICloudSharingControllerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICloudSharingControllerDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// A new UICloudSharingControllerDelegateWrapper per call means ReferenceEquals on the
			// results of two calls is false, even when af is equal.
			return new UICloudSharingControllerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICloudSharingControllerDelegate";
		}
	}
	[IUICollectionViewDataSource_Proxy]
	public sealed class IUICollectionViewDataSource_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollectionViewDataSource_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICollectionViewDataSourceWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// Returns "UICollectionViewDataSource", a prefix of the next class's literal; the two
			// are separate constants and neither is built from the other.
			return "UICollectionViewDataSource";
		}
	}
	[IUICollectionViewDataSourcePrefetching_Proxy]
	public sealed class IUICollectionViewDataSourcePrefetching_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		/// <summary>
		/// The body is empty and passes nothing to a base constructor, so the base class's defaults
		/// are left as they are.
		/// </summary>
		public IUICollectionViewDataSourcePrefetching_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICollectionViewDataSourcePrefetchingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICollectionViewDataSourcePrefetching";
		}
	}
	[IUICollectionViewDelegate_Proxy]
	public sealed class IUICollectionViewDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollectionViewDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// Nothing checks whether af already has a wrapper; this line allocates a new
			// UICollectionViewDelegateWrapper every time.
			return new UICollectionViewDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICollectionViewDelegate";
		}
	}
	[IUICollectionViewDelegateFlowLayout_Proxy]
	public sealed class IUICollectionViewDelegateFlowLayout_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollectionViewDelegateFlowLayout_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICollectionViewDelegateFlowLayoutWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// Flow-layout variant of the delegate name above; "UICollectionViewDelegateFlowLayout"
			// follows the same I/_Proxy stripping rule.
			return "UICollectionViewDelegateFlowLayout";
		}
	}
	[IUICollectionViewDragDelegate_Proxy]
	public sealed class IUICollectionViewDragDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollectionViewDragDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// UICollectionViewDragDelegateWrapper receives exactly the two values given; no
			// default replaces a zero af or a false ag.
			return new UICollectionViewDragDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICollectionViewDragDelegate";
		}
	}
	[IUICollectionViewDropCoordinator_Proxy]
	public sealed class IUICollectionViewDropCoordinator_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollectionViewDropCoordinator_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICollectionViewDropCoordinatorWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The item and placeholder-context classes that follow return their own
			// UICollectionViewDrop literals; this one returns the Coordinator form.
			return "UICollectionViewDropCoordinator";
		}
	}
	[IUICollectionViewDropDelegate_Proxy]
	public sealed class IUICollectionViewDropDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollectionViewDropDelegate_Proxy () { }
		/// <summary>
		/// The signature must match the base method; a changed parameter list would no longer
		/// override it and would fail to compile.
		/// </summary>
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICollectionViewDropDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICollectionViewDropDelegate";
		}
	}
	[IUICollectionViewDropItem_Proxy]
	public sealed class IUICollectionViewDropItem_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollectionViewDropItem_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICollectionViewDropItemWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The wrapper in CreateObject is UICollectionViewDropItemWrapper, which is this text
			// with Wrapper appended.
			return "UICollectionViewDropItem";
		}
	}
	[IUICollectionViewDropPlaceholderContext_Proxy]
	public sealed class IUICollectionViewDropPlaceholderContext_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		/// <summary>
		/// The tag above needs an accessible constructor to compile, and this parameterless one is
		/// the only constructor declared.
		/// </summary>
		public IUICollectionViewDropPlaceholderContext_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UICollectionViewDropPlaceholderContextWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICollectionViewDropPlaceholderContext";
		}
	}
	[IUICollisionBehaviorDelegate_Proxy]
	public sealed class IUICollisionBehaviorDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICollisionBehaviorDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// The result is typed as INativeObject, so callers see only that interface unless they
			// cast to UICollisionBehaviorDelegateWrapper.
			return new UICollisionBehaviorDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICollisionBehaviorDelegate";
		}
	}
	[IUIColorPickerViewControllerDelegate_Proxy]
	public sealed class IUIColorPickerViewControllerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIColorPickerViewControllerDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIColorPickerViewControllerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// Returns a compile-time constant, so repeated calls return equal strings, and literal
			// interning makes them the same instance.
			return "UIColorPickerViewControllerDelegate";
		}
	}
	/// <summary>
	/// "UIConfigurationState" names a state protocol rather than a delegate, but the class follows
	/// the same pattern with no extra logic.
	/// </summary>
	[IUIConfigurationState_Proxy]
	public sealed class IUIConfigurationState_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIConfigurationState_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIConfigurationStateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIConfigurationState";
		}
	}
	[IUIContentConfiguration_Proxy]
	public sealed class IUIContentConfiguration_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIContentConfiguration_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// The method has no branch, so every call constructs the same type,
			// UIContentConfigurationWrapper.
			return new UIContentConfigurationWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIContentConfiguration";
		}
	}
	[IUIContentContainer_Proxy]
	public sealed class IUIContentContainer_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIContentContainer_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIContentContainerWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// Kept distinct from "UIContentConfiguration" above and "UIContentView" below,
			// although all three share the UIContent prefix.
			return "UIContentContainer";
		}
	}
	[IUIContentSizeCategoryAdjusting_Proxy]
	public sealed class IUIContentSizeCategoryAdjusting_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIContentSizeCategoryAdjusting_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// As with the image-adjusting accessibility class earlier, af and ag pass unchanged
			// into UIContentSizeCategoryAdjustingWrapper.
			return new UIContentSizeCategoryAdjustingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIContentSizeCategoryAdjusting";
		}
	}
	/// <summary>
	/// The self-tag carries no arguments, because the only constructor takes none.
	/// </summary>
	[IUIContentView_Proxy]
	public sealed class IUIContentView_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIContentView_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIContentViewWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIContentView";
		}
	}
	[IUIContextMenuInteractionAnimating_Proxy]
	public sealed class IUIContextMenuInteractionAnimating_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIContextMenuInteractionAnimating_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIContextMenuInteractionAnimatingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The Animating and CommitAnimating classes differ only by Commit; this one returns
			// the shorter name.
			return "UIContextMenuInteractionAnimating";
		}
	}
	[IUIContextMenuInteractionCommitAnimating_Proxy]
	public sealed class IUIContextMenuInteractionCommitAnimating_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIContextMenuInteractionCommitAnimating_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// Confusing this wrapper with the Animating wrapper above would still compile as long
			// as both convert to INativeObject, so the pairing depends on matching names by hand.
			return new UIContextMenuInteractionCommitAnimatingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIContextMenuInteractionCommitAnimating";
		}
	}
	[IUIContextMenuInteractionDelegate_Proxy]
	public sealed class IUIContextMenuInteractionDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIContextMenuInteractionDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIContextMenuInteractionDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The third name in the UIContextMenuInteraction group, and the only delegate among
			// them.
			return "UIContextMenuInteractionDelegate";
		}
	}
	[IUICoordinateSpace_Proxy]
	public sealed class IUICoordinateSpace_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUICoordinateSpace_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// UICoordinateSpaceWrapper is created fresh from af and ag; no earlier object is
			// reused or returned.
			return new UICoordinateSpaceWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UICoordinateSpace";
		}
	}
	[IUIDataSourceModelAssociation_Proxy]
	public sealed class IUIDataSourceModelAssociation_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDataSourceModelAssociation_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIDataSourceModelAssociationWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDataSourceModelAssociation";
		}
	}
	[IUIDataSourceTranslating_Proxy]
	public sealed class IUIDataSourceTranslating_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDataSourceTranslating_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// The nint af can be zero or negative; this method does not test its range before
			// constructing UIDataSourceTranslatingWrapper.
			return new UIDataSourceTranslatingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDataSourceTranslating";
		}
	}
	[IUIDocumentBrowserViewControllerDelegate_Proxy]
	public sealed class IUIDocumentBrowserViewControllerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDocumentBrowserViewControllerDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// The only work here is one constructor call, so the cost of CreateObject is the cost
			// of that constructor.
			return new UIDocumentBrowserViewControllerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDocumentBrowserViewControllerDelegate";
		}
	}
	[IUIDocumentInteractionControllerDelegate_Proxy]
	public sealed class IUIDocumentInteractionControllerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDocumentInteractionControllerDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIDocumentInteractionControllerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// As a constant, the result is the same whichever instance of this class is asked.
			return "UIDocumentInteractionControllerDelegate";
		}
	}
	[IUIDocumentMenuDelegate_Proxy]
	public sealed class IUIDocumentMenuDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDocumentMenuDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// Forwards af, then ag, to UIDocumentMenuDelegateWrapper; the bool is never inverted
			// or defaulted.
			return new UIDocumentMenuDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDocumentMenuDelegate";
		}
	}
	[IUIDocumentPickerDelegate_Proxy]
	public sealed class IUIDocumentPickerDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDocumentPickerDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIDocumentPickerDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// IUIDocumentPickerDelegate_Proxy gives "UIDocumentPickerDelegate", which gives
			// UIDocumentPickerDelegateWrapper, so all three names must change together.
			return "UIDocumentPickerDelegate";
		}
	}
	[IUIDragAnimating_Proxy]
	public sealed class IUIDragAnimating_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDragAnimating_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// This class shares no code with the edit-menu animating class later; each holds its
			// own override.
			return new UIDragAnimatingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDragAnimating";
		}
	}
	[IUIDragDropSession_Proxy]
	public sealed class IUIDragDropSession_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDragDropSession_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIDragDropSessionWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The drag-session and drop-session classes that follow return their own narrower
			// names.
			return "UIDragDropSession";
		}
	}
	[IUIDragInteractionDelegate_Proxy]
	public sealed class IUIDragInteractionDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		/// <summary>
		/// Parameterless and empty, so constructing this attribute runs nothing in its own body.
		/// </summary>
		public IUIDragInteractionDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIDragInteractionDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDragInteractionDelegate";
		}
	}
	[IUIDragSession_Proxy]
	public sealed class IUIDragSession_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDragSession_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// Both arguments go to UIDragSessionWrapper as received, and the method keeps neither
			// value after returning.
			return new UIDragSessionWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDragSession";
		}
	}
	[IUIDropInteractionDelegate_Proxy]
	public sealed class IUIDropInteractionDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDropInteractionDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIDropInteractionDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The drop counterpart to the drag interaction delegate name above.
			return "UIDropInteractionDelegate";
		}
	}
	[IUIDropSession_Proxy]
	public sealed class IUIDropSession_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDropSession_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// The return is the method's only statement, so apart from the constructor itself,
			// nothing here can throw or produce null.
			return new UIDropSessionWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDropSession";
		}
	}
	[IUIDynamicAnimatorDelegate_Proxy]
	public sealed class IUIDynamicAnimatorDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDynamicAnimatorDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIDynamicAnimatorDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The item class below uses the shorter "UIDynamicItem" and a different wrapper.
			return "UIDynamicAnimatorDelegate";
		}
	}
	[IUIDynamicItem_Proxy]
	public sealed class IUIDynamicItem_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIDynamicItem_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// UIDynamicItemWrapper must convert to INativeObject, or this return would not compile
			// against the override's declared type.
			return new UIDynamicItemWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIDynamicItem";
		}
	}
	[IUIEditMenuInteractionAnimating_Proxy]
	public sealed class IUIEditMenuInteractionAnimating_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIEditMenuInteractionAnimating_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIEditMenuInteractionAnimatingWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// Like the context-menu animating class, this name has no Delegate suffix.
			return "UIEditMenuInteractionAnimating";
		}
	}
	[IUIEditMenuInteractionDelegate_Proxy]
	public sealed class IUIEditMenuInteractionDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIEditMenuInteractionDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			// af and ag are handed to UIEditMenuInteractionDelegateWrapper in declaration order
			// with no conversion.
			return new UIEditMenuInteractionDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			return "UIEditMenuInteractionDelegate";
		}
	}
	[IUIFindInteractionDelegate_Proxy]
	public sealed class IUIFindInteractionDelegate_Proxy : ObjCRuntime.ProtocolProxyAttribute {
		public IUIFindInteractionDelegate_Proxy () { }
		public override ObjCRuntime.INativeObject CreateObject (nint af, bool ag)
		{
			return new UIFindInteractionDelegateWrapper (af, ag);
		}
		public override string GetProtocolName () {
			// The last entry; together with CreateObject above, it completes the same
			// name-to-wrapper pairing as every class before it.
			return "UIFindInteractionDelegate";
		}
	}
}
