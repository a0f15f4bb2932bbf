/*
 * Pairs Objective-C classes and one protocol with managed wrapper types, using one sealed
 * attribute class per pair, each marked with itself. The NSObject entries override two members.
 * CreateObject turns a raw native handle into a new managed wrapper. GetClassHandle looks up the
 * native class by its name and sets created_by_user. The name strings are looked up exactly as
 * written and often differ from the managed names in case, such as AppleIdButton against
 * AppleIDButton. No fields exist, so the methods share no state and can be called in any order.
 */
namespace AppKit
{
    /// <summary>
    /// Entry for NSToolbar, whose native and managed names match exactly; its two methods show the
    /// pattern that most entries below repeat with other types and strings.
    /// </summary>
    [NSToolbar_Proxy]
    public sealed class NSToolbar_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        /// <summary>
        /// Passes the handle to the wrapper constructor with no check of its own and builds a new
        /// NSToolbar on each call, since nothing is cached here; two calls with the same handle
        /// yield two distinct managed objects.
        /// </summary>
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSToolbar(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            // The out parameter must be assigned on every path before returning, so it is set
            // first; false here sets NSToolbar apart from the three entries in this file that
            // report true.
            created_by_user = false;
            // Class.GetHandle resolves the class by name through the Objective-C runtime, so this
            // string alone decides which native class is meant; renaming the managed NSToolbar
            // type would not change the lookup.
            return ObjCRuntime.Class.GetHandle("NSToolbar");
        }
    }

}
namespace AppKit__NSToolbar
{
    /// <summary>
    /// Entry in a namespace that joins AppKit and NSToolbar with a double underscore, keeping it
    /// apart from the public NSToolbarDelegate entry below, whose name is similar; it differs from
    /// the framework entries in both methods.
    /// </summary>
    [_NSToolbarDelegate_Proxy]
    public sealed class _NSToolbarDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        /// <summary>
        /// Returns null for every handle, including a valid one, so this entry never produces a
        /// managed object and callers receive the nullable result as is.
        /// </summary>
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return null;
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            // True here, together with the null from CreateObject, is the combination shared only
            // with the touch bar counterpart below.
            created_by_user = true;
            // The native name joins AppKit, NSToolbar and the delegate name with underscores, so
            // the lookup only finds a class if one is registered under exactly that string.
            return ObjCRuntime.Class.GetHandle("AppKit_NSToolbar__NSToolbarDelegate");
        }
    }

}
namespace AppKit
{
    /// <summary>
    /// Public delegate entry. Unlike the underscore entry, it creates an NSToolbarDelegate wrapper
    /// and reports false, but its native name is a prefixed string rather than NSToolbarDelegate,
    /// so it cannot be derived from the managed name.
    /// </summary>
    [NSToolbarDelegate_Proxy]
    public sealed class NSToolbarDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSToolbarDelegate(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            // A lookup with the plain string NSToolbarDelegate would name a different class; the
            // prefixed string is the one this entry depends on.
            return ObjCRuntime.Class.GetHandle("Microsoft_MacCatalyst__AppKit_NSToolbarDelegate");
        }
    }

    /// <summary>
    /// Plain one-to-one entry: NSToolbarItem handles become AppKit.NSToolbarItem wrappers, and the
    /// native name equals the managed one.
    /// </summary>
    [NSToolbarItem_Proxy]
    public sealed class NSToolbarItem_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSToolbarItem(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("NSToolbarItem");
        }
    }

    /// <summary>
    /// Kept separate from the NSToolbarItem entry. The group class is looked up under its own name,
    /// and CreateObject builds the group wrapper rather than an item wrapper.
    /// </summary>
    [NSToolbarItemGroup_Proxy]
    public sealed class NSToolbarItemGroup_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSToolbarItemGroup(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("NSToolbarItemGroup");
        }
    }

    /// <summary>
    /// Same shape as the NSToolbar entry. It returns a new NSTouchBar wrapper per call and looks up
    /// the unprefixed native name NSTouchBar.
    /// </summary>
    [NSTouchBar_Proxy]
    public sealed class NSTouchBar_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSTouchBar(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("NSTouchBar");
        }
    }

}
namespace AppKit__NSTouchBar
{
    /// <summary>
    /// Touch bar counterpart of the _NSToolbarDelegate entry. It sits in a namespace joining AppKit
    /// and NSTouchBar with a double underscore and follows the same null-object,
    /// created_by_user-true pattern.
    /// </summary>
    [_NSTouchBarDelegate_Proxy]
    public sealed class _NSTouchBarDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        /// <summary>
        /// Null for every handle, exactly as in the toolbar counterpart, so no wrapper is ever
        /// built through this entry.
        /// </summary>
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return null;
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = true;
            // Built the same way as the toolbar delegate string: AppKit, then NSTouchBar, then the
            // delegate name, joined by underscores.
            return ObjCRuntime.Class.GetHandle("AppKit_NSTouchBar__NSTouchBarDelegate");
        }
    }

}
namespace AppKit
{
    /// <summary>
    /// Creates NSTouchBarDelegate wrappers, but takes its class handle from a prefixed native name,
    /// the same pattern as the public toolbar delegate entry.
    /// </summary>
    [NSTouchBarDelegate_Proxy]
    public sealed class NSTouchBarDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSTouchBarDelegate(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("Microsoft_MacCatalyst__AppKit_NSTouchBarDelegate");
        }
    }

    /// <summary>
    /// NSTouchBarItem handles map onto AppKit.NSTouchBarItem; the string matches the managed type
    /// name letter for letter.
    /// </summary>
    [NSTouchBarItem_Proxy]
    public sealed class NSTouchBarItem_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSTouchBarItem(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("NSTouchBarItem");
        }
    }

    /// <summary>
    /// Handles become AppKit.NSViewCornerRadius wrappers; the name passed to GetHandle is the
    /// managed name unchanged.
    /// </summary>
    [NSViewCornerRadius_Proxy]
    public sealed class NSViewCornerRadius_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppKit.NSViewCornerRadius(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("NSViewCornerRadius");
        }
    }

}
namespace AppTrackingTransparency
{
    /// <summary>
    /// The only entry in AppTrackingTransparency. It wraps ATTrackingManager handles and reports
    /// false, with matching native and managed names.
    /// </summary>
    [ATTrackingManager_Proxy]
    public sealed class ATTrackingManager_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AppTrackingTransparency.ATTrackingManager(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ATTrackingManager");
        }
    }

}
namespace AudioUnit
{
    /// <summary>
    /// First of the AudioUnit class entries. AUAudioUnit handles become AudioUnit.AUAudioUnit
    /// wrappers, looked up under the same name.
    /// </summary>
    [AUAudioUnit_Proxy]
    public sealed class AUAudioUnit_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUAudioUnit(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUAudioUnit");
        }
    }

    /// <summary>
    /// The bus entry is separate from the unit entry, so a bus handle is paired with AUAudioUnitBus
    /// and not with AUAudioUnit.
    /// </summary>
    [AUAudioUnitBus_Proxy]
    public sealed class AUAudioUnitBus_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUAudioUnitBus(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUAudioUnitBus");
        }
    }

    /// <summary>
    /// Entry for the bus array type. It builds AUAudioUnitBusArray, a type distinct from the
    /// single-bus wrapper, under its own native name.
    /// </summary>
    [AUAudioUnitBusArray_Proxy]
    public sealed class AUAudioUnitBusArray_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUAudioUnitBusArray(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUAudioUnitBusArray");
        }
    }

    /// <summary>
    /// Preset entry with matching names and created_by_user false; the wrapper is constructed
    /// straight from the handle.
    /// </summary>
    [AUAudioUnitPreset_Proxy]
    public sealed class AUAudioUnitPreset_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUAudioUnitPreset(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUAudioUnitPreset");
        }
    }

    /// <summary>
    /// AUParameter gets its own entry, apart from the node, group and tree entries that follow,
    /// each resolving a different native class name.
    /// </summary>
    [AUParameter_Proxy]
    public sealed class AUParameter_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUParameter(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUParameter");
        }
    }

    /// <summary>
    /// Parameter group entry, with matching names; CreateObject returns an AUParameterGroup, not
    /// the parameter or node wrapper.
    /// </summary>
    [AUParameterGroup_Proxy]
    public sealed class AUParameterGroup_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUParameterGroup(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUParameterGroup");
        }
    }

    /// <summary>
    /// Parameter node entry. The AUParameterNode wrapper and native name are both taken verbatim
    /// from the type name.
    /// </summary>
    [AUParameterNode_Proxy]
    public sealed class AUParameterNode_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUParameterNode(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUParameterNode");
        }
    }

    /// <summary>
    /// Parameter tree entry, the last AudioUnit class entry before the protocol one; the names
    /// match and it reports false.
    /// </summary>
    [AUParameterTree_Proxy]
    public sealed class AUParameterTree_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AudioUnit.AUParameterTree(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("AUParameterTree");
        }
    }

    /// <summary>
    /// The only protocol entry here, deriving from ProtocolProxyAttribute. It names a protocol
    /// instead of looking up a class handle, and it builds AUAudioUnitFactoryWrapper, whose name
    /// differs from the interface name IAUAudioUnitFactory.
    /// </summary>
    [IAUAudioUnitFactory_Proxy]
    public sealed class IAUAudioUnitFactory_Proxy : ObjCRuntime.ProtocolProxyAttribute
    {
        /// <summary>
        /// Forwards both handle and owns to the wrapper constructor, so the caller's ownership
        /// choice travels with the handle; the NSObject entries take no such flag.
        /// </summary>
        public override global::ObjCRuntime.INativeObject? CreateObject(nint handle, bool owns)
        {
            return new global::AudioUnit.AUAudioUnitFactoryWrapper(handle, owns);
        }
        public override string GetProtocolName()
        {
            // The protocol name is the interface name without its leading I: IAUAudioUnitFactory
            // becomes AUAudioUnitFactory, and the string must match the native protocol name
            // exactly.
            return "AUAudioUnitFactory";
        }
    }

}
namespace AuthenticationServices
{
    /// <summary>
    /// First AuthenticationServices entry. It wraps the account modification controller and uses
    /// the managed name as the native lookup string.
    /// </summary>
    [ASAccountAuthenticationModificationController_Proxy]
    public sealed class ASAccountAuthenticationModificationController_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAccountAuthenticationModificationController(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAccountAuthenticationModificationController");
        }
    }

    /// <summary>
    /// Delegate entry that, like the AppKit public delegates, creates a wrapper and reports false
    /// while looking up a prefixed native name instead of the managed one.
    /// </summary>
    [ASAccountAuthenticationModificationControllerDelegate_Proxy]
    public sealed class ASAccountAuthenticationModificationControllerDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAccountAuthenticationModificationControllerDelegate(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("Microsoft_MacCatalyst__AuthenticationServices_ASAccountAuthenticationModificationControllerDelegate");
        }
    }

    /// <summary>
    /// Extension context entry with matching names; the handle is handed to the wrapper constructor
    /// as is.
    /// </summary>
    [ASAccountAuthenticationModificationExtensionContext_Proxy]
    public sealed class ASAccountAuthenticationModificationExtensionContext_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAccountAuthenticationModificationExtensionContext(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAccountAuthenticationModificationExtensionContext");
        }
    }

    /// <summary>
    /// The longest class name in the file. The native string repeats it character for character, so
    /// any typo there would name a different native class.
    /// </summary>
    [ASAccountAuthenticationModificationReplacePasswordWithSignInWithAppleRequest_Proxy]
    public sealed class ASAccountAuthenticationModificationReplacePasswordWithSignInWithAppleRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAccountAuthenticationModificationReplacePasswordWithSignInWithAppleRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAccountAuthenticationModificationReplacePasswordWithSignInWithAppleRequest");
        }
    }

    /// <summary>
    /// Base request entry for account modification. The two more specific request kinds that follow
    /// each have their own entry and their own lookup string.
    /// </summary>
    [ASAccountAuthenticationModificationRequest_Proxy]
    public sealed class ASAccountAuthenticationModificationRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAccountAuthenticationModificationRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAccountAuthenticationModificationRequest");
        }
    }

    /// <summary>
    /// Upgrade request entry, looked up under its own full name rather than through the base
    /// request entry above.
    /// </summary>
    [ASAccountAuthenticationModificationUpgradePasswordToStrongPasswordRequest_Proxy]
    public sealed class ASAccountAuthenticationModificationUpgradePasswordToStrongPasswordRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAccountAuthenticationModificationUpgradePasswordToStrongPasswordRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAccountAuthenticationModificationUpgradePasswordToStrongPasswordRequest");
        }
    }

    /// <summary>
    /// View controller entry for account modification, with matching native and managed names and
    /// created_by_user false.
    /// </summary>
    [ASAccountAuthenticationModificationViewController_Proxy]
    public sealed class ASAccountAuthenticationModificationViewController_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAccountAuthenticationModificationViewController(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAccountAuthenticationModificationViewController");
        }
    }

    /// <summary>
    /// ASAuthorization handles map to the ASAuthorization wrapper under an identical native name.
    /// </summary>
    [ASAuthorization_Proxy]
    public sealed class ASAuthorization_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorization(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorization");
        }
    }

    /// <summary>
    /// Entry whose strings differ from the managed name. The wrapper type is spelled AppleId, while
    /// the native class is spelled AppleID.
    /// </summary>
    [ASAuthorizationAppleIdButton_Proxy]
    public sealed class ASAuthorizationAppleIdButton_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationAppleIdButton(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            // Capital D here: a string copied from the managed name ASAuthorizationAppleIdButton
            // would name a different class, because Objective-C class names are case sensitive.
            return ObjCRuntime.Class.GetHandle("ASAuthorizationAppleIDButton");
        }
    }

}
namespace AuthenticationServices__ASAuthorizationAppleIdButton
{
    /// <summary>
    /// Entry for a nested type,
    /// ASAuthorizationAppleIdButton.ASAuthorizationAppleIdButtonAppearance. Unlike the two
    /// underscore delegate entries, it both returns a wrapper and reports created_by_user true.
    /// </summary>
    [ASAuthorizationAppleIdButtonAppearance_Proxy]
    public sealed class ASAuthorizationAppleIdButtonAppearance_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationAppleIdButton.ASAuthorizationAppleIdButtonAppearance(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            // True, as in the underscore delegate entries, while CreateObject still builds a
            // wrapper, so the flag and a null result do not go together here.
            created_by_user = true;
            // Joins namespace, outer type and nested type with underscores and keeps the managed
            // Id spelling, unlike the outer button's native name, which uses ID.
            return ObjCRuntime.Class.GetHandle("AuthenticationServices_ASAuthorizationAppleIdButton_ASAuthorizationAppleIdButtonAppearance");
        }
    }

}
namespace AuthenticationServices
{
    /// <summary>
    /// Credential entry with the same case shift as the button. It builds
    /// ASAuthorizationAppleIdCredential but looks up ASAuthorizationAppleIDCredential.
    /// </summary>
    [ASAuthorizationAppleIdCredential_Proxy]
    public sealed class ASAuthorizationAppleIdCredential_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationAppleIdCredential(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationAppleIDCredential");
        }
    }

    /// <summary>
    /// Provider entry: managed Id becomes native ID in the lookup string, and the wrapper keeps the
    /// managed spelling.
    /// </summary>
    [ASAuthorizationAppleIdProvider_Proxy]
    public sealed class ASAuthorizationAppleIdProvider_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationAppleIdProvider(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationAppleIDProvider");
        }
    }

    /// <summary>
    /// Request entry following the same Id to ID rule as the credential and provider entries above.
    /// </summary>
    [ASAuthorizationAppleIdRequest_Proxy]
    public sealed class ASAuthorizationAppleIdRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationAppleIdRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationAppleIDRequest");
        }
    }

    /// <summary>
    /// Controller entry with identical names; its delegate has a separate entry right after it.
    /// </summary>
    [ASAuthorizationController_Proxy]
    public sealed class ASAuthorizationController_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationController(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationController");
        }
    }

    /// <summary>
    /// Controller delegate entry that uses a prefixed native name, like the other public delegate
    /// entries, while creating an ASAuthorizationControllerDelegate wrapper.
    /// </summary>
    [ASAuthorizationControllerDelegate_Proxy]
    public sealed class ASAuthorizationControllerDelegate_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationControllerDelegate(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("Microsoft_MacCatalyst__AuthenticationServices_ASAuthorizationControllerDelegate");
        }
    }

    /// <summary>
    /// OpenId in the managed name becomes OpenID in the native string, the same case shift as the
    /// Apple ID types.
    /// </summary>
    [ASAuthorizationOpenIdRequest_Proxy]
    public sealed class ASAuthorizationOpenIdRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationOpenIdRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationOpenIDRequest");
        }
    }

    /// <summary>
    /// Password provider entry with matching names and a wrapper built directly from the handle.
    /// </summary>
    [ASAuthorizationPasswordProvider_Proxy]
    public sealed class ASAuthorizationPasswordProvider_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPasswordProvider(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPasswordProvider");
        }
    }

    /// <summary>
    /// Password request entry, separate from the provider entry; each resolves its own native
    /// class.
    /// </summary>
    [ASAuthorizationPasswordRequest_Proxy]
    public sealed class ASAuthorizationPasswordRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPasswordRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPasswordRequest");
        }
    }

    /// <summary>
    /// First of the platform public key credential entries. The assertion wrapper is paired with an
    /// identically named native class.
    /// </summary>
    [ASAuthorizationPlatformPublicKeyCredentialAssertion_Proxy]
    public sealed class ASAuthorizationPlatformPublicKeyCredentialAssertion_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPlatformPublicKeyCredentialAssertion(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPlatformPublicKeyCredentialAssertion");
        }
    }

    /// <summary>
    /// Assertion request entry, distinct from the assertion entry above, so request and result
    /// handles are paired with different wrappers.
    /// </summary>
    [ASAuthorizationPlatformPublicKeyCredentialAssertionRequest_Proxy]
    public sealed class ASAuthorizationPlatformPublicKeyCredentialAssertionRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPlatformPublicKeyCredentialAssertionRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPlatformPublicKeyCredentialAssertionRequest");
        }
    }

    /// <summary>
    /// Descriptor entry with matching names and created_by_user false.
    /// </summary>
    [ASAuthorizationPlatformPublicKeyCredentialDescriptor_Proxy]
    public sealed class ASAuthorizationPlatformPublicKeyCredentialDescriptor_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPlatformPublicKeyCredentialDescriptor(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPlatformPublicKeyCredentialDescriptor");
        }
    }

    /// <summary>
    /// Provider entry for platform public key credentials, with the native name copied from the
    /// managed type name.
    /// </summary>
    [ASAuthorizationPlatformPublicKeyCredentialProvider_Proxy]
    public sealed class ASAuthorizationPlatformPublicKeyCredentialProvider_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPlatformPublicKeyCredentialProvider(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPlatformPublicKeyCredentialProvider");
        }
    }

    /// <summary>
    /// Registration entry. It is the result counterpart of the registration request entry that
    /// follows.
    /// </summary>
    [ASAuthorizationPlatformPublicKeyCredentialRegistration_Proxy]
    public sealed class ASAuthorizationPlatformPublicKeyCredentialRegistration_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPlatformPublicKeyCredentialRegistration(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPlatformPublicKeyCredentialRegistration");
        }
    }

    /// <summary>
    /// Registration request entry; its lookup string ends in RegistrationRequest, so it is never
    /// confused with the registration result above.
    /// </summary>
    [ASAuthorizationPlatformPublicKeyCredentialRegistrationRequest_Proxy]
    public sealed class ASAuthorizationPlatformPublicKeyCredentialRegistrationRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPlatformPublicKeyCredentialRegistrationRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPlatformPublicKeyCredentialRegistrationRequest");
        }
    }

    /// <summary>
    /// Provider extension authorization request entry with identical managed and native names.
    /// </summary>
    [ASAuthorizationProviderExtensionAuthorizationRequest_Proxy]
    public sealed class ASAuthorizationProviderExtensionAuthorizationRequest_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationProviderExtensionAuthorizationRequest(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationProviderExtensionAuthorizationRequest");
        }
    }

    /// <summary>
    /// Result counterpart of the provider extension request entry, under its own native name.
    /// </summary>
    [ASAuthorizationProviderExtensionAuthorizationResult_Proxy]
    public sealed class ASAuthorizationProviderExtensionAuthorizationResult_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationProviderExtensionAuthorizationResult(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationProviderExtensionAuthorizationResult");
        }
    }

    /// <summary>
    /// Large blob assertion input entry. Input and output each get their own entry and lookup
    /// string.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialLargeBlobAssertionInput_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialLargeBlobAssertionInput_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialLargeBlobAssertionInput(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialLargeBlobAssertionInput");
        }
    }

    /// <summary>
    /// Large blob assertion output entry with matching names and a fresh wrapper per call.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialLargeBlobAssertionOutput_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialLargeBlobAssertionOutput_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialLargeBlobAssertionOutput(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialLargeBlobAssertionOutput");
        }
    }

    /// <summary>
    /// Large blob registration input entry, looked up separately from the assertion input above.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialLargeBlobRegistrationInput_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialLargeBlobRegistrationInput_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialLargeBlobRegistrationInput(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialLargeBlobRegistrationInput");
        }
    }

    /// <summary>
    /// Large blob registration output entry with matching names and created_by_user false.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialLargeBlobRegistrationOutput_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialLargeBlobRegistrationOutput_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialLargeBlobRegistrationOutput(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialLargeBlobRegistrationOutput");
        }
    }

    /// <summary>
    /// Credential parameters entry, whose native and managed names match exactly.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialParameters_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialParameters_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialParameters(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialParameters");
        }
    }

    /// <summary>
    /// Prf in the managed name becomes PRF in the native string, so the lookup string cannot be
    /// copied from the type name.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialPrfAssertionInput_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialPrfAssertionInput_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialPrfAssertionInput(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialPRFAssertionInput");
        }
    }

    /// <summary>
    /// Input values entry with the same Prf to PRF case shift as the assertion input.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialPrfAssertionInputValues_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialPrfAssertionInputValues_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialPrfAssertionInputValues(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialPRFAssertionInputValues");
        }
    }

    /// <summary>
    /// Output entry with the same case shift. It builds the PrfAssertionOutput wrapper but looks up
    /// PRFAssertionOutput.
    /// </summary>
    [ASAuthorizationPublicKeyCredentialPrfAssertionOutput_Proxy]
    public sealed class ASAuthorizationPublicKeyCredentialPrfAssertionOutput_Proxy : ObjCRuntime.NSObjectProxyAttribute
    {
        public override global::Foundation.NSObject? CreateObject(nint handle)
        {
            return new global::AuthenticationServices.ASAuthorizationPublicKeyCredentialPrfAssertionOutput(handle);
        }
        public override nint GetClassHandle(out bool created_by_user)
        {
            created_by_user = false;
            return ObjCRuntime.Class.GetHandle("ASAuthorizationPublicKeyCredentialPRFAssertionOutput");
        }
    }

}
