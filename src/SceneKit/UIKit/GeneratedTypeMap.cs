/*
 * Pairs native Objective-C class names with the construction of managed UIKit objects, using
 * sealed NSObjectProxyAttribute subclasses that each apply themselves as an attribute. For each
 * entry, GetClassHandle sets the created_by_user flag and returns what ObjCRuntime's
 * Class.GetHandle gives for one fixed class name. CreateObject takes a native handle and returns a
 * new instance of the matching managed type built from it. Entries in the UIKit__ namespaces set
 * the flag to true and look up names that begin with UIKit_; every other entry sets it to false.
 * Five entries return null from CreateObject, and no class holds fields, so calls need no set
 * order.
 */
using System;
using ObjCRuntime;
using UIKit;
using UIKit__UIColorWell;
using UIKit__UIControl;
using UIKit__UIDatePicker;
using UIKit__UIDocumentInteractionController;
using UIKit__UIDocumentMenuViewController;
using UIKit__UIDocumentPickerViewController;

namespace UIKit
{
    /// <summary>
    /// Maps the native class UICollectionViewPlaceholder to the managed type of the same name. The
    /// attribute is applied to the class it defines, so the class carries its own mapping.
    /// </summary>
    [UICollectionViewPlaceholder_Proxy]
    public sealed class UICollectionViewPlaceholder_Proxy : NSObjectProxyAttribute
    {
        /// <summary>
        /// The argument-free [UICollectionViewPlaceholder_Proxy] usage above binds to this
        /// constructor. Its body is empty because the class has no fields to set up.
        /// </summary>
        public UICollectionViewPlaceholder_Proxy ()
        {}

        /// <summary>
        /// The handle passed in goes straight to the managed type's IntPtr constructor. This method
        /// does not check for a zero handle first.
        /// </summary>
        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICollectionViewPlaceholder (handle);
        }

        /// <summary>
        /// Assigns the ref flag before returning, so the caller always gets a value back. The
        /// looked-up name equals the managed type name exactly.
        /// </summary>
        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICollectionViewPlaceholder");
        }
    }

    /// <summary>
    /// Unlike the plain-named entries, the native name here carries the
    /// Microsoft_MacCatalyst__UIKit_ prefix. The lookup therefore asks for that prefixed class, not
    /// for a class named just UICollectionViewSource.
    /// </summary>
    [UICollectionViewSource_Proxy]
    public sealed class UICollectionViewSource_Proxy : NSObjectProxyAttribute
    {
        public UICollectionViewSource_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            // Builds the managed UICollectionViewSource from the handle, whichever prefixed native
            // class the handle belongs to.
            return new UICollectionViewSource (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UICollectionViewSource");
        }
    }

    /// <summary>
    /// Plain one-to-one entry: the managed UICollectionViewSupplementaryRegistration and a native
    /// class of the same name, with the flag false.
    /// </summary>
    [UICollectionViewSupplementaryRegistration_Proxy]
    public sealed class UICollectionViewSupplementaryRegistration_Proxy : NSObjectProxyAttribute
    {
        public UICollectionViewSupplementaryRegistration_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICollectionViewSupplementaryRegistration (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICollectionViewSupplementaryRegistration");
        }
    }

    /// <summary>
    /// Maps UICollectionViewTransitionLayout by identical name. CreateObject always returns a new
    /// object, never null.
    /// </summary>
    [UICollectionViewTransitionLayout_Proxy]
    public sealed class UICollectionViewTransitionLayout_Proxy : NSObjectProxyAttribute
    {
        public UICollectionViewTransitionLayout_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICollectionViewTransitionLayout (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICollectionViewTransitionLayout");
        }
    }

    /// <summary>
    /// Maps UICollectionViewUpdateItem by identical name, with the flag cleared before the handle
    /// lookup.
    /// </summary>
    [UICollectionViewUpdateItem_Proxy]
    public sealed class UICollectionViewUpdateItem_Proxy : NSObjectProxyAttribute
    {
        public UICollectionViewUpdateItem_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICollectionViewUpdateItem (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICollectionViewUpdateItem");
        }
    }

    /// <summary>
    /// Maps UICollisionBehavior by identical name. Its delegate has two entries below, one in a
    /// UIKit__ namespace and one in UIKit.
    /// </summary>
    [UICollisionBehavior_Proxy]
    public sealed class UICollisionBehavior_Proxy : NSObjectProxyAttribute
    {
        public UICollisionBehavior_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICollisionBehavior (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICollisionBehavior");
        }
    }
}

namespace UIKit__UICollisionBehavior {
    /// <summary>
    /// Entry with no managed construction: CreateObject returns null, so only the class-handle half
    /// of the mapping is usable. Anything calling CreateObject on it has to cope with a null
    /// result.
    /// </summary>
    [_UICollisionBehaviorDelegate_Proxy]
    public sealed class _UICollisionBehaviorDelegate_Proxy : NSObjectProxyAttribute
    {
        public _UICollisionBehaviorDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return null;
        }

        /// <summary>
        /// Sets the flag to true, as every entry in the UIKit__ namespaces does. The native name is
        /// UIKit_, then the owner UICollisionBehavior, one underscore, then the class name
        /// _UICollisionBehaviorDelegate with its own leading underscore, giving the double
        /// underscore.
        /// </summary>
        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = true;
            return Class.GetHandle ("UIKit_UICollisionBehavior__UICollisionBehaviorDelegate");
        }
    }
}

namespace UIKit {
    /// <summary>
    /// Counterpart of the entry above in UIKit: it constructs a UICollisionBehaviorDelegate from
    /// the handle and looks up the Microsoft_MacCatalyst__UIKit_ prefixed name with the flag false.
    /// </summary>
    [UICollisionBehaviorDelegate_Proxy]
    public sealed class UICollisionBehaviorDelegate_Proxy : NSObjectProxyAttribute
    {
        public UICollisionBehaviorDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICollisionBehaviorDelegate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UICollisionBehaviorDelegate");
        }
    }

    /// <summary>
    /// Maps UIColor by identical name; its CreateObject returns a UIColor built on the given
    /// handle.
    /// </summary>
    [UIColor_Proxy]
    public sealed class UIColor_Proxy : NSObjectProxyAttribute
    {
        public UIColor_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIColor (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIColor");
        }
    }

    /// <summary>
    /// Maps UIColorEffect by identical name, with the flag false.
    /// </summary>
    [UIColorEffect_Proxy]
    public sealed class UIColorEffect_Proxy : NSObjectProxyAttribute
    {
        public UIColorEffect_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIColorEffect (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIColorEffect");
        }
    }

    /// <summary>
    /// Maps UIColorPickerViewController by identical name. The delegate entry that follows uses the
    /// prefixed form instead.
    /// </summary>
    [UIColorPickerViewController_Proxy]
    public sealed class UIColorPickerViewController_Proxy : NSObjectProxyAttribute
    {
        public UIColorPickerViewController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIColorPickerViewController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIColorPickerViewController");
        }
    }

    /// <summary>
    /// Delegate entry whose native name takes the Microsoft_MacCatalyst__UIKit_ prefix, so the
    /// plain name UIColorPickerViewControllerDelegate is never the one looked up here.
    /// </summary>
    [UIColorPickerViewControllerDelegate_Proxy]
    public sealed class UIColorPickerViewControllerDelegate_Proxy : NSObjectProxyAttribute
    {
        public UIColorPickerViewControllerDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIColorPickerViewControllerDelegate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UIColorPickerViewControllerDelegate");
        }
    }

    /// <summary>
    /// Maps UIColorWell by identical name. Its appearance type has its own entry in the
    /// UIKit__UIColorWell namespace.
    /// </summary>
    [UIColorWell_Proxy]
    public sealed class UIColorWell_Proxy : NSObjectProxyAttribute
    {
        public UIColorWell_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIColorWell (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIColorWell");
        }
    }
}

namespace UIKit__UIColorWell {

    /// <summary>
    /// Builds the nested UIColorWell.UIColorWellAppearance type, spelled out from UIKit down. The
    /// native name is UIKit_, the owner UIColorWell, an underscore and the nested name, and the
    /// flag is set to true.
    /// </summary>
    [UIColorWellAppearance_Proxy]
    public sealed class UIColorWellAppearance_Proxy : NSObjectProxyAttribute
    {
        public UIColorWellAppearance_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            // The full path names the type nested inside UIColorWell, reached from this separate
            // namespace.
            return new UIKit.UIColorWell.UIColorWellAppearance (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = true;
            return Class.GetHandle ("UIKit_UIColorWell_UIColorWellAppearance");
        }
    }

}

namespace UIKit {
    /// <summary>
    /// Maps UICommand by identical name, with the flag false.
    /// </summary>
    [UICommand_Proxy]
    public sealed class UICommand_Proxy : NSObjectProxyAttribute
    {
        public UICommand_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICommand (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICommand");
        }
    }

    /// <summary>
    /// Maps UICommandAlternate by identical name, with the flag false.
    /// </summary>
    [UICommandAlternate_Proxy]
    public sealed class UICommandAlternate_Proxy : NSObjectProxyAttribute
    {
        public UICommandAlternate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICommandAlternate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICommandAlternate");
        }
    }

    /// <summary>
    /// Although the managed name has no prefix, the native lookup uses
    /// Microsoft_MacCatalyst__UIKit_UIContentContainer, like the delegate entries in this file.
    /// </summary>
    [UIContentContainer_Proxy]
    public sealed class UIContentContainer_Proxy : NSObjectProxyAttribute
    {
        public UIContentContainer_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContentContainer (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UIContentContainer");
        }
    }
    
    /// <summary>
    /// First of a run of same-name entries for the UIContentUnavailable types. Each one constructs
    /// its managed type from the handle and clears the flag.
    /// </summary>
    [UIContentUnavailableButtonProperties_Proxy]
    public sealed class UIContentUnavailableButtonProperties_Proxy : NSObjectProxyAttribute
    {
        public UIContentUnavailableButtonProperties_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContentUnavailableButtonProperties (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContentUnavailableButtonProperties");
        }
    }

    /// <summary>
    /// Maps UIContentUnavailableConfiguration by identical name.
    /// </summary>
    [UIContentUnavailableConfiguration_Proxy]
    public sealed class UIContentUnavailableConfiguration_Proxy : NSObjectProxyAttribute
    {
        public UIContentUnavailableConfiguration_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContentUnavailableConfiguration (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContentUnavailableConfiguration");
        }
    }

    /// <summary>
    /// Maps UIContentUnavailableConfigurationState by identical name.
    /// </summary>
    [UIContentUnavailableConfigurationState_Proxy]
    public sealed class UIContentUnavailableConfigurationState_Proxy : NSObjectProxyAttribute
    {
        public UIContentUnavailableConfigurationState_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContentUnavailableConfigurationState (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContentUnavailableConfigurationState");
        }
    }

    /// <summary>
    /// Maps UIContentUnavailableImageProperties by identical name.
    /// </summary>
    [UIContentUnavailableImageProperties_Proxy]
    public sealed class UIContentUnavailableImageProperties_Proxy : NSObjectProxyAttribute
    {
        public UIContentUnavailableImageProperties_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContentUnavailableImageProperties (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContentUnavailableImageProperties");
        }
    }

    /// <summary>
    /// Maps UIContentUnavailableTextProperties by identical name.
    /// </summary>
    [UIContentUnavailableTextProperties_Proxy]
    public sealed class UIContentUnavailableTextProperties_Proxy : NSObjectProxyAttribute
    {
        public UIContentUnavailableTextProperties_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContentUnavailableTextProperties (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContentUnavailableTextProperties");
        }
    }

    /// <summary>
    /// Maps UIContentUnavailableView by identical name. Its nested appearance type is mapped just
    /// below in its own namespace.
    /// </summary>
    [UIContentUnavailableView_Proxy]
    public sealed class UIContentUnavailableView_Proxy : NSObjectProxyAttribute
    {
        public UIContentUnavailableView_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContentUnavailableView (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContentUnavailableView");
        }
    }
}

namespace UIKit__UIContentUnavailableView {

    /// <summary>
    /// Appearance entry for UIContentUnavailableView. It constructs the nested type, sets the flag
    /// to true and looks up UIKit_UIContentUnavailableView_UIContentUnavailableViewAppearance.
    /// </summary>
    [UIContentUnavailableViewAppearance_Proxy]
    public sealed class UIContentUnavailableViewAppearance_Proxy : NSObjectProxyAttribute
    {
        public UIContentUnavailableViewAppearance_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIKit.UIContentUnavailableView.UIContentUnavailableViewAppearance (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            // True here matches the other UIKit__ namespace entries; the same-name entries in
            // UIKit write false.
            created_by_user = true;
            return Class.GetHandle ("UIKit_UIContentUnavailableView_UIContentUnavailableViewAppearance");
        }
    }

}

namespace UIKit {
    /// <summary>
    /// Maps UIContextMenuConfiguration by identical name.
    /// </summary>
    [UIContextMenuConfiguration_Proxy]
    public sealed class UIContextMenuConfiguration_Proxy : NSObjectProxyAttribute
    {
        public UIContextMenuConfiguration_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContextMenuConfiguration (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContextMenuConfiguration");
        }
    }

    /// <summary>
    /// Maps UIContextMenuInteraction by identical name. Its delegate, next, uses the prefixed
    /// native name.
    /// </summary>
    [UIContextMenuInteraction_Proxy]
    public sealed class UIContextMenuInteraction_Proxy : NSObjectProxyAttribute
    {
        public UIContextMenuInteraction_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContextMenuInteraction (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContextMenuInteraction");
        }
    }

    /// <summary>
    /// The native lookup is Microsoft_MacCatalyst__UIKit_UIContextMenuInteractionDelegate, while
    /// the managed object is a plain UIContextMenuInteractionDelegate.
    /// </summary>
    [UIContextMenuInteractionDelegate_Proxy]
    public sealed class UIContextMenuInteractionDelegate_Proxy : NSObjectProxyAttribute
    {
        public UIContextMenuInteractionDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContextMenuInteractionDelegate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UIContextMenuInteractionDelegate");
        }
    }

    /// <summary>
    /// Maps UIContextMenuSystem by identical name.
    /// </summary>
    [UIContextMenuSystem_Proxy]
    public sealed class UIContextMenuSystem_Proxy : NSObjectProxyAttribute
    {
        public UIContextMenuSystem_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContextMenuSystem (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContextMenuSystem");
        }
    }

    /// <summary>
    /// Maps UIContextualAction by identical name.
    /// </summary>
    [UIContextualAction_Proxy]
    public sealed class UIContextualAction_Proxy : NSObjectProxyAttribute
    {
        public UIContextualAction_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIContextualAction (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIContextualAction");
        }
    }

    /// <summary>
    /// Maps UIControl by identical name. UIControlAppearance and UIControlEventProxy have separate
    /// entries.
    /// </summary>
    [UIControl_Proxy]
    public sealed class UIControl_Proxy : NSObjectProxyAttribute
    {
        public UIControl_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIControl (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIControl");
        }
    }
}

namespace UIKit__UIControl {

    /// <summary>
    /// Constructs the nested UIControl.UIControlAppearance and looks up
    /// UIKit_UIControl_UIControlAppearance with the flag true.
    /// </summary>
    [UIControlAppearance_Proxy]
    public sealed class UIControlAppearance_Proxy : NSObjectProxyAttribute
    {
        public UIControlAppearance_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIKit.UIControl.UIControlAppearance (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = true;
            return Class.GetHandle ("UIKit_UIControl_UIControlAppearance");
        }
    }

}

namespace UIKit {

    /// <summary>
    /// The only entry in UIKit itself that returns null from CreateObject. It also keeps the flag
    /// false even though its native name, UIKit_UIControlEventProxy, has the UIKit_ form.
    /// </summary>
    [UIControlEventProxy_Proxy]
    public sealed class UIControlEventProxy_Proxy : NSObjectProxyAttribute
    {
        public UIControlEventProxy_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            // No managed object is built for this handle; the caller receives null.
            return null;
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            // False despite the UIKit_ prefix: here the flag follows the namespace of the entry,
            // not the form of the name.
            created_by_user = false;
            return Class.GetHandle ("UIKit_UIControlEventProxy");
        }
    }

    /// <summary>
    /// Prefixed native name Microsoft_MacCatalyst__UIKit_UICoordinateSpace paired with the plain
    /// managed UICoordinateSpace.
    /// </summary>
    [UICoordinateSpace_Proxy]
    public sealed class UICoordinateSpace_Proxy : NSObjectProxyAttribute
    {
        public UICoordinateSpace_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICoordinateSpace (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UICoordinateSpace");
        }
    }

    /// <summary>
    /// Maps UICornerConfiguration by identical name.
    /// </summary>
    [UICornerConfiguration_Proxy]
    public sealed class UICornerConfiguration_Proxy : NSObjectProxyAttribute
    {
        public UICornerConfiguration_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICornerConfiguration (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICornerConfiguration");
        }
    }

    /// <summary>
    /// Maps UICornerRadius by identical name.
    /// </summary>
    [UICornerRadius_Proxy]
    public sealed class UICornerRadius_Proxy : NSObjectProxyAttribute
    {
        public UICornerRadius_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICornerRadius (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICornerRadius");
        }
    }

    /// <summary>
    /// Maps UICubicTimingParameters by identical name.
    /// </summary>
    [UICubicTimingParameters_Proxy]
    public sealed class UICubicTimingParameters_Proxy : NSObjectProxyAttribute
    {
        public UICubicTimingParameters_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UICubicTimingParameters (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UICubicTimingParameters");
        }
    }

    /// <summary>
    /// Maps UIDatePicker by identical name. Its appearance type follows in UIKit__UIDatePicker.
    /// </summary>
    [UIDatePicker_Proxy]
    public sealed class UIDatePicker_Proxy : NSObjectProxyAttribute
    {
        public UIDatePicker_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDatePicker (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDatePicker");
        }
    }
}

namespace UIKit__UIDatePicker {

    /// <summary>
    /// Constructs the nested UIDatePicker.UIDatePickerAppearance and returns the handle for
    /// UIKit_UIDatePicker_UIDatePickerAppearance with the flag true.
    /// </summary>
    [UIDatePickerAppearance_Proxy]
    public sealed class UIDatePickerAppearance_Proxy : NSObjectProxyAttribute
    {
        public UIDatePickerAppearance_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIKit.UIDatePicker.UIDatePickerAppearance (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = true;
            return Class.GetHandle ("UIKit_UIDatePicker_UIDatePickerAppearance");
        }
    }

}

namespace UIKit {
    /// <summary>
    /// Maps UIDeferredMenuElement by identical name.
    /// </summary>
    [UIDeferredMenuElement_Proxy]
    public sealed class UIDeferredMenuElement_Proxy : NSObjectProxyAttribute
    {
        public UIDeferredMenuElement_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDeferredMenuElement (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDeferredMenuElement");
        }
    }

    /// <summary>
    /// Maps UIDeferredMenuElementProvider by identical name. Unlike the delegate entries, it uses
    /// no prefix.
    /// </summary>
    [UIDeferredMenuElementProvider_Proxy]
    public sealed class UIDeferredMenuElementProvider_Proxy : NSObjectProxyAttribute
    {
        public UIDeferredMenuElementProvider_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDeferredMenuElementProvider (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDeferredMenuElementProvider");
        }
    }

    /// <summary>
    /// Maps UIDevice by identical name; CreateObject constructs a new UIDevice object on each call.
    /// </summary>
    [UIDevice_Proxy]
    public sealed class UIDevice_Proxy : NSObjectProxyAttribute
    {
        public UIDevice_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDevice (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDevice");
        }
    }

    /// <summary>
    /// Maps UIDictationPhrase by identical name.
    /// </summary>
    [UIDictationPhrase_Proxy]
    public sealed class UIDictationPhrase_Proxy : NSObjectProxyAttribute
    {
        public UIDictationPhrase_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDictationPhrase (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDictationPhrase");
        }
    }

    /// <summary>
    /// Maps UIDocument by identical name, the first of the document-related entries.
    /// </summary>
    [UIDocument_Proxy]
    public sealed class UIDocument_Proxy : NSObjectProxyAttribute
    {
        public UIDocument_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocument (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocument");
        }
    }

    /// <summary>
    /// Maps UIDocumentBrowserAction by identical name.
    /// </summary>
    [UIDocumentBrowserAction_Proxy]
    public sealed class UIDocumentBrowserAction_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentBrowserAction_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentBrowserAction (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentBrowserAction");
        }
    }

    /// <summary>
    /// Maps UIDocumentBrowserTransitionController by identical name.
    /// </summary>
    [UIDocumentBrowserTransitionController_Proxy]
    public sealed class UIDocumentBrowserTransitionController_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentBrowserTransitionController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentBrowserTransitionController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentBrowserTransitionController");
        }
    }

    /// <summary>
    /// Maps UIDocumentBrowserViewController by identical name.
    /// </summary>
    [UIDocumentBrowserViewController_Proxy]
    public sealed class UIDocumentBrowserViewController_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentBrowserViewController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentBrowserViewController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentBrowserViewController");
        }
    }

    /// <summary>
    /// Delegate entry using the Microsoft_MacCatalyst__UIKit_ prefix for the native lookup and
    /// constructing the plain managed delegate type.
    /// </summary>
    [UIDocumentBrowserViewControllerDelegate_Proxy]
    public sealed class UIDocumentBrowserViewControllerDelegate_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentBrowserViewControllerDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentBrowserViewControllerDelegate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UIDocumentBrowserViewControllerDelegate");
        }
    }

    /// <summary>
    /// Maps UIDocumentInteractionController by identical name. Its delegate has a null-returning
    /// entry and a constructing entry below.
    /// </summary>
    [UIDocumentInteractionController_Proxy]
    public sealed class UIDocumentInteractionController_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentInteractionController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentInteractionController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentInteractionController");
        }
    }
}

namespace UIKit__UIDocumentInteractionController {

    /// <summary>
    /// Returns null from CreateObject and sets the flag to true. The native name is
    /// UIKit_UIDocumentInteractionController, an underscore, then
    /// _UIDocumentInteractionControllerDelegate.
    /// </summary>
    [_UIDocumentInteractionControllerDelegate_Proxy]
    public sealed class _UIDocumentInteractionControllerDelegate_Proxy : NSObjectProxyAttribute
    {
        public _UIDocumentInteractionControllerDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return null;
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = true;
            return Class.GetHandle ("UIKit_UIDocumentInteractionController__UIDocumentInteractionControllerDelegate");
        }
    }
}

namespace UIKit {
    /// <summary>
    /// The constructing counterpart: it builds UIDocumentInteractionControllerDelegate and looks up
    /// the prefixed name with the flag false.
    /// </summary>
    [UIDocumentInteractionControllerDelegate_Proxy]
    public sealed class UIDocumentInteractionControllerDelegate_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentInteractionControllerDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentInteractionControllerDelegate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UIDocumentInteractionControllerDelegate");
        }
    }

    /// <summary>
    /// Prefixed native name for UIDocumentMenuDelegate. The null-returning _UIDocumentMenuDelegate
    /// entry below uses a UIKit_ name instead.
    /// </summary>
    [UIDocumentMenuDelegate_Proxy]
    public sealed class UIDocumentMenuDelegate_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentMenuDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentMenuDelegate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UIDocumentMenuDelegate");
        }
    }

    /// <summary>
    /// Maps UIDocumentMenuViewController by identical name.
    /// </summary>
    [UIDocumentMenuViewController_Proxy]
    public sealed class UIDocumentMenuViewController_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentMenuViewController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentMenuViewController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentMenuViewController");
        }
    }
}

namespace UIKit__UIDocumentMenuViewController {

    /// <summary>
    /// Returns null from CreateObject, sets the flag to true and looks up
    /// UIKit_UIDocumentMenuViewController__UIDocumentMenuDelegate.
    /// </summary>
    [_UIDocumentMenuDelegate_Proxy]
    public sealed class _UIDocumentMenuDelegate_Proxy : NSObjectProxyAttribute
    {
        public _UIDocumentMenuDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return null;
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = true;
            return Class.GetHandle ("UIKit_UIDocumentMenuViewController__UIDocumentMenuDelegate");
        }
    }
}

namespace UIKit {
    /// <summary>
    /// Prefixed native name Microsoft_MacCatalyst__UIKit_UIDocumentPickerDelegate paired with the
    /// managed UIDocumentPickerDelegate.
    /// </summary>
    [UIDocumentPickerDelegate_Proxy]
    public sealed class UIDocumentPickerDelegate_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentPickerDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentPickerDelegate (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("Microsoft_MacCatalyst__UIKit_UIDocumentPickerDelegate");
        }
    }

    /// <summary>
    /// Maps UIDocumentPickerExtensionViewController by identical name.
    /// </summary>
    [UIDocumentPickerExtensionViewController_Proxy]
    public sealed class UIDocumentPickerExtensionViewController_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentPickerExtensionViewController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentPickerExtensionViewController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentPickerExtensionViewController");
        }
    }

    /// <summary>
    /// Maps UIDocumentPickerViewController by identical name.
    /// </summary>
    [UIDocumentPickerViewController_Proxy]
    public sealed class UIDocumentPickerViewController_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentPickerViewController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentPickerViewController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentPickerViewController");
        }
    }
}

namespace UIKit__UIDocumentPickerViewController {

    /// <summary>
    /// Last of the five null-returning entries. It sets the flag to true and looks up
    /// UIKit_UIDocumentPickerViewController__UIDocumentPickerDelegate.
    /// </summary>
    [_UIDocumentPickerDelegate_Proxy]
    public sealed class _UIDocumentPickerDelegate_Proxy : NSObjectProxyAttribute
    {
        public _UIDocumentPickerDelegate_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return null;
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = true;
            return Class.GetHandle ("UIKit_UIDocumentPickerViewController__UIDocumentPickerDelegate");
        }
    }
}

namespace UIKit {
    /// <summary>
    /// Maps UIDocumentProperties by identical name.
    /// </summary>
    [UIDocumentProperties_Proxy]
    public sealed class UIDocumentProperties_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentProperties_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentProperties (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentProperties");
        }
    }

    /// <summary>
    /// Maps UIDocumentViewControllerLaunchOptions by identical name.
    /// </summary>
    [UIDocumentViewControllerLaunchOptions_Proxy]
    public sealed class UIDocumentViewControllerLaunchOptions_Proxy : NSObjectProxyAttribute
    {
        public UIDocumentViewControllerLaunchOptions_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocumentViewControllerLaunchOptions (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDocumentViewControllerLaunchOptions");
        }
    }

    /// <summary>
    /// Here the managed and native names differ: CreateObject builds a UIDocViewController, while
    /// GetClassHandle asks for the native class UIDocumentViewController.
    /// </summary>
    [UIDocViewController_Proxy]
    public sealed class UIDocViewController_Proxy : NSObjectProxyAttribute
    {
        public UIDocViewController_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDocViewController (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            // The looked-up name comes from the string literal, not from the managed type name, so
            // renaming either side does not change the other.
            return Class.GetHandle ("UIDocumentViewController");
        }
    }

    /// <summary>
    /// Maps UIDragInteraction by identical name, with the flag false; it is the final entry in the
    /// UIKit namespace.
    /// </summary>
    [UIDragInteraction_Proxy]
    public sealed class UIDragInteraction_Proxy : NSObjectProxyAttribute
    {
        public UIDragInteraction_Proxy ()
        {}

        public override Foundation.NSObject? CreateObject (IntPtr handle)
        {
            return new UIDragInteraction (handle);
        }

        public override IntPtr GetClassHandle (ref bool created_by_user)
        {
            created_by_user = false;
            return Class.GetHandle ("UIDragInteraction");
        }
    }

}
