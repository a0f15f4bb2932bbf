/*
 * Pairs each SceneKit managed type with a small sealed attribute class that can both build a
 * managed instance around an existing native pointer and name the native class behind that type.
 * Every proxy class is tagged with its own attribute, has a parameterless constructor, and
 * overrides two members of NSObjectProxyAttribute. CreateObject hands the pointer to the matching
 * type's IntPtr constructor. GetClassHandle sets the ref flag and resolves a class from a fixed
 * string through Class.GetHandle. Most proxies look up the bare type name, a few look up a name
 * with a longer prefix, and the last one, in its own namespace, builds no object and reports
 * itself as core. No proxy keeps state between calls, so the two overrides can be called in either
 * order and any number of times.
 */
using Foundation;
using ObjCRuntime;

using System;

namespace SceneKit {
	/// <summary>
	/// The class carries its own attribute, so reading this attribute from the type yields an
	/// instance of this very class, whose two overrides follow; the same self-tagging is repeated
	/// for every proxy below.
	/// </summary>
	[SCNAccelerationConstraint_Proxy]
	public sealed class SCNAccelerationConstraint_Proxy : NSObjectProxyAttribute {
		/// <summary>
		/// The bare [SCNAccelerationConstraint_Proxy] usage above binds to this argument-free
		/// constructor; it adds nothing beyond the base constructor.
		/// </summary>
		public SCNAccelerationConstraint_Proxy () : base ()
		{
		}

		/// <summary>
		/// Wraps an existing native pointer rather than creating a new native object: the handle
		/// goes straight to the type's IntPtr constructor, and this method does no check of its own
		/// on it.
		/// </summary>
		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNAccelerationConstraint (handle);
		}

		/// <summary>
		/// The ref parameter works as an output that the caller reads after the call; it is written
		/// before the lookup, so it is set even if the lookup itself finds nothing.
		/// </summary>
		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			// false marks this as a non-core class; in this file only the final proxy, in the
			// separate namespace, sets true.
			isCoreClass = false;
			// The lookup is by the plain native class name, which here matches the managed type
			// name exactly.
			return Class.GetHandle ("SCNAccelerationConstraint");
		}
	}

	/// <summary>
	/// Same pattern as the proxy above: SCNAction is wrapped by handle and resolved by its own
	/// plain name.
	/// </summary>
	[SCNAction_Proxy]
	public sealed class SCNAction_Proxy : NSObjectProxyAttribute {
		public SCNAction_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNAction (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNAction");
		}
	}

	[SCNActionable_Proxy]
	public sealed class SCNActionable_Proxy : NSObjectProxyAttribute {
		public SCNActionable_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNActionable (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// Resolves a prefixed name rather than the bare SCNActionable, though CreateObject
			// still builds a plain SCNActionable; the lookup is by exact string, so the prefix is
			// part of the name that must exist.
			return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNActionable");
		}
	}

	[SCNAnimatable_Proxy]
	public sealed class SCNAnimatable_Proxy : NSObjectProxyAttribute {
		public SCNAnimatable_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNAnimatable (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// As with SCNActionable, the looked-up name carries the longer prefix, while the
			// managed object created is the plain SCNAnimatable.
			return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNAnimatable");
		}
	}

	[SCNAnimation_Proxy]
	public sealed class SCNAnimation_Proxy : NSObjectProxyAttribute {
		public SCNAnimation_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// Builds an SCNAnimation around the given native pointer; no new native object is made
			// here.
			return new SCNAnimation (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNAnimation");
		}
	}

	[SCNAnimationEvent_Proxy]
	public sealed class SCNAnimationEvent_Proxy : NSObjectProxyAttribute {
		public SCNAnimationEvent_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNAnimationEvent follows the plain pattern: handle in, wrapper out.
			return new SCNAnimationEvent (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNAnimationEvent");
		}
	}

	[SCNAnimationPlayer_Proxy]
	public sealed class SCNAnimationPlayer_Proxy : NSObjectProxyAttribute {
		public SCNAnimationPlayer_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNAnimationPlayer (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// The string here is the only link to the native class, so renaming the managed type
			// would not change what is looked up.
			return Class.GetHandle ("SCNAnimationPlayer");
		}
	}

	[SCNAudioPlayer_Proxy]
	public sealed class SCNAudioPlayer_Proxy : NSObjectProxyAttribute {
		public SCNAudioPlayer_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// The SCNAudioPlayer wrapper is built from the handle alone; the proxy keeps no
			// reference to it after returning.
			return new SCNAudioPlayer (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNAudioPlayer");
		}
	}

	[SCNAudioSource_Proxy]
	public sealed class SCNAudioSource_Proxy : NSObjectProxyAttribute {
		public SCNAudioSource_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// No caching: each call constructs a fresh SCNAudioSource wrapper for the handle.
			return new SCNAudioSource (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNAudioSource");
		}
	}

	[SCNAvoidOccluderConstraint_Proxy]
	public sealed class SCNAvoidOccluderConstraint_Proxy : NSObjectProxyAttribute {
		public SCNAvoidOccluderConstraint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNAvoidOccluderConstraint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// Plain-name lookup, matching the managed SCNAvoidOccluderConstraint type.
			return Class.GetHandle ("SCNAvoidOccluderConstraint");
		}
	}

	[SCNAvoidOccluderConstraintDelegate_Proxy]
	public sealed class SCNAvoidOccluderConstraintDelegate_Proxy : NSObjectProxyAttribute {
		public SCNAvoidOccluderConstraintDelegate_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNAvoidOccluderConstraintDelegate (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// Like the other delegate proxies in the SceneKit namespace here, this looks up a
			// prefixed name while creating the unprefixed managed delegate type.
			return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNAvoidOccluderConstraintDelegate");
		}
	}

	[SCNBillboardConstraint_Proxy]
	public sealed class SCNBillboardConstraint_Proxy : NSObjectProxyAttribute {
		public SCNBillboardConstraint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNBillboardConstraint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// SCNBillboardConstraint resolves by its bare name.
			return Class.GetHandle ("SCNBillboardConstraint");
		}
	}

	[SCNBoundingVolume_Proxy]
	public sealed class SCNBoundingVolume_Proxy : NSObjectProxyAttribute {
		public SCNBoundingVolume_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNBoundingVolume (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// SCNBoundingVolume also resolves through a prefixed name, together with SCNActionable
			// and SCNAnimatable above.
			return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNBoundingVolume");
		}
	}

	[SCNBox_Proxy]
	public sealed class SCNBox_Proxy : NSObjectProxyAttribute {
		public SCNBox_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNBox, like the other geometry proxies in this file, wraps the handle in the
			// matching managed type and looks up the bare name.
			return new SCNBox (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNBox");
		}
	}

	[SCNCamera_Proxy]
	public sealed class SCNCamera_Proxy : NSObjectProxyAttribute {
		public SCNCamera_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// The handle is handed to SCNCamera's IntPtr constructor unchanged.
			return new SCNCamera (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNCamera");
		}
	}

	[SCNCameraController_Proxy]
	public sealed class SCNCameraController_Proxy : NSObjectProxyAttribute {
		public SCNCameraController_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNCameraController (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// SCNCameraController resolves by plain name; the delegate proxy right after it does
			// not.
			return Class.GetHandle ("SCNCameraController");
		}
	}

	[SCNCameraControllerDelegate_Proxy]
	public sealed class SCNCameraControllerDelegate_Proxy : NSObjectProxyAttribute {
		public SCNCameraControllerDelegate_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNCameraControllerDelegate (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// Prefixed lookup, while CreateObject builds the unprefixed
			// SCNCameraControllerDelegate.
			return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNCameraControllerDelegate");
		}
	}

	[SCNCapsule_Proxy]
	public sealed class SCNCapsule_Proxy : NSObjectProxyAttribute {
		public SCNCapsule_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// Each call yields a new SCNCapsule wrapper; two calls with one handle give two
			// distinct managed objects.
			return new SCNCapsule (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNCapsule");
		}
	}

	[SCNCone_Proxy]
	public sealed class SCNCone_Proxy : NSObjectProxyAttribute {
		public SCNCone_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNCone (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// SCNCone's native class name is the managed name verbatim.
			return Class.GetHandle ("SCNCone");
		}
	}

	[SCNConstraint_Proxy]
	public sealed class SCNConstraint_Proxy : NSObjectProxyAttribute {
		public SCNConstraint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNConstraint uses the same plain pattern as the specific constraint proxies around
			// it.
			return new SCNConstraint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNConstraint");
		}
	}

	[SCNCylinder_Proxy]
	public sealed class SCNCylinder_Proxy : NSObjectProxyAttribute {
		public SCNCylinder_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNCylinder wrapper over the native pointer.
			return new SCNCylinder (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNCylinder");
		}
	}

	[SCNDistanceConstraint_Proxy]
	public sealed class SCNDistanceConstraint_Proxy : NSObjectProxyAttribute {
		public SCNDistanceConstraint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNDistanceConstraint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// Plain lookup for SCNDistanceConstraint.
			return Class.GetHandle ("SCNDistanceConstraint");
		}
	}

	[SCNFloor_Proxy]
	public sealed class SCNFloor_Proxy : NSObjectProxyAttribute {
		public SCNFloor_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNFloor wrapper; the proxy instance holds no fields, so one instance can serve any
			// number of calls.
			return new SCNFloor (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNFloor");
		}
	}

	[SCNGeometry_Proxy]
	public sealed class SCNGeometry_Proxy : NSObjectProxyAttribute {
		public SCNGeometry_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNGeometry, plain pattern.
			return new SCNGeometry (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNGeometry");
		}
	}

	[SCNGeometryElement_Proxy]
	public sealed class SCNGeometryElement_Proxy : NSObjectProxyAttribute {
		public SCNGeometryElement_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNGeometryElement, SCNGeometrySource and SCNGeometryTessellator each get their own
			// proxy with identical structure.
			return new SCNGeometryElement (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNGeometryElement");
		}
	}

	[SCNGeometrySource_Proxy]
	public sealed class SCNGeometrySource_Proxy : NSObjectProxyAttribute {
		public SCNGeometrySource_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNGeometrySource (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNGeometrySource");
		}
	}

	[SCNGeometryTessellator_Proxy]
	public sealed class SCNGeometryTessellator_Proxy : NSObjectProxyAttribute {
		public SCNGeometryTessellator_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNGeometryTessellator (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNGeometryTessellator");
		}
	}

	[SCNHitTestResult_Proxy]
	public sealed class SCNHitTestResult_Proxy : NSObjectProxyAttribute {
		public SCNHitTestResult_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNHitTestResult (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// SCNHitTestResult is looked up by its bare name.
			return Class.GetHandle ("SCNHitTestResult");
		}
	}

	[SCNIKConstraint_Proxy]
	public sealed class SCNIKConstraint_Proxy : NSObjectProxyAttribute {
		public SCNIKConstraint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNIKConstraint, plain pattern.
			return new SCNIKConstraint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNIKConstraint");
		}
	}

	[SCNLevelOfDetail_Proxy]
	public sealed class SCNLevelOfDetail_Proxy : NSObjectProxyAttribute {
		public SCNLevelOfDetail_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNLevelOfDetail wrapper over the handle.
			return new SCNLevelOfDetail (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNLevelOfDetail");
		}
	}

	[SCNLight_Proxy]
	public sealed class SCNLight_Proxy : NSObjectProxyAttribute {
		public SCNLight_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNLight, plain pattern.
			return new SCNLight (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNLight");
		}
	}

	[SCNLookAtConstraint_Proxy]
	public sealed class SCNLookAtConstraint_Proxy : NSObjectProxyAttribute {
		public SCNLookAtConstraint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNLookAtConstraint, plain pattern.
			return new SCNLookAtConstraint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNLookAtConstraint");
		}
	}

	[SCNMaterial_Proxy]
	public sealed class SCNMaterial_Proxy : NSObjectProxyAttribute {
		public SCNMaterial_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNMaterial and SCNMaterialProperty have separate proxies that share nothing beyond
			// the base class.
			return new SCNMaterial (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNMaterial");
		}
	}

	[SCNMaterialProperty_Proxy]
	public sealed class SCNMaterialProperty_Proxy : NSObjectProxyAttribute {
		public SCNMaterialProperty_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNMaterialProperty (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNMaterialProperty");
		}
	}

	[SCNMorpher_Proxy]
	public sealed class SCNMorpher_Proxy : NSObjectProxyAttribute {
		public SCNMorpher_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNMorpher wrapper over the native pointer.
			return new SCNMorpher (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNMorpher");
		}
	}

	[SCNNode_Proxy]
	public sealed class SCNNode_Proxy : NSObjectProxyAttribute {
		public SCNNode_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNNode, plain pattern; the renderer delegate proxy after it uses the prefixed form.
			return new SCNNode (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNNode");
		}
	}

	[SCNNodeRendererDelegate_Proxy]
	public sealed class SCNNodeRendererDelegate_Proxy : NSObjectProxyAttribute {
		public SCNNodeRendererDelegate_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNNodeRendererDelegate (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// Prefixed lookup; the matching managed type is the unprefixed
			// SCNNodeRendererDelegate.
			return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNNodeRendererDelegate");
		}
	}

	[SCNParticlePropertyController_Proxy]
	public sealed class SCNParticlePropertyController_Proxy : NSObjectProxyAttribute {
		public SCNParticlePropertyController_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNParticlePropertyController, plain pattern.
			return new SCNParticlePropertyController (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNParticlePropertyController");
		}
	}

	[SCNParticleSystem_Proxy]
	public sealed class SCNParticleSystem_Proxy : NSObjectProxyAttribute {
		public SCNParticleSystem_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNParticleSystem wrapper over the handle.
			return new SCNParticleSystem (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNParticleSystem");
		}
	}

	[SCNPhysicsBallSocketJoint_Proxy]
	public sealed class SCNPhysicsBallSocketJoint_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsBallSocketJoint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// Physics proxies from here to SCNPhysicsWorld use plain names, except the contact
			// delegate.
			return new SCNPhysicsBallSocketJoint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsBallSocketJoint");
		}
	}

	[SCNPhysicsBehavior_Proxy]
	public sealed class SCNPhysicsBehavior_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsBehavior_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsBehavior (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsBehavior");
		}
	}

	[SCNPhysicsBody_Proxy]
	public sealed class SCNPhysicsBody_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsBody_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsBody (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsBody");
		}
	}

	[SCNPhysicsConeTwistJoint_Proxy]
	public sealed class SCNPhysicsConeTwistJoint_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsConeTwistJoint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// SCNPhysicsConeTwistJoint wrapper; the joint proxies differ only in the type and name
			// they use.
			return new SCNPhysicsConeTwistJoint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsConeTwistJoint");
		}
	}

	[SCNPhysicsContact_Proxy]
	public sealed class SCNPhysicsContact_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsContact_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsContact (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsContact");
		}
	}

	[SCNPhysicsContactDelegate_Proxy]
	public sealed class SCNPhysicsContactDelegate_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsContactDelegate_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsContactDelegate (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			// The one prefixed lookup among the physics proxies.
			return Class.GetHandle ("Microsoft_MacCatalyst__SceneKit_SCNPhysicsContactDelegate");
		}
	}

	[SCNPhysicsField_Proxy]
	public sealed class SCNPhysicsField_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsField_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsField (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsField");
		}
	}

	[SCNPhysicsHingeJoint_Proxy]
	public sealed class SCNPhysicsHingeJoint_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsHingeJoint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsHingeJoint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsHingeJoint");
		}
	}

	[SCNPhysicsShape_Proxy]
	public sealed class SCNPhysicsShape_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsShape_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsShape (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsShape");
		}
	}

	[SCNPhysicsSliderJoint_Proxy]
	public sealed class SCNPhysicsSliderJoint_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsSliderJoint_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsSliderJoint (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsSliderJoint");
		}
	}

	[SCNPhysicsVehicle_Proxy]
	public sealed class SCNPhysicsVehicle_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsVehicle_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsVehicle (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsVehicle");
		}
	}

	[SCNPhysicsVehicleWheel_Proxy]
	public sealed class SCNPhysicsVehicleWheel_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsVehicleWheel_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			return new SCNPhysicsVehicleWheel (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsVehicleWheel");
		}
	}

	[SCNPhysicsWorld_Proxy]
	public sealed class SCNPhysicsWorld_Proxy : NSObjectProxyAttribute {
		public SCNPhysicsWorld_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// Last proxy in the SceneKit namespace of this file.
			return new SCNPhysicsWorld (handle);
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			isCoreClass = false;
			return Class.GetHandle ("SCNPhysicsWorld");
		}
	}
}

namespace SceneKit__SCNPhysicsWorld {
	/// <summary>
	/// Lives in its own namespace, apart from the SceneKit proxies, but follows the same
	/// self-tagging pattern.
	/// </summary>
	[_SCNPhysicsContactDelegate_Proxy]
	public sealed class _SCNPhysicsContactDelegate_Proxy : NSObjectProxyAttribute {
		public _SCNPhysicsContactDelegate_Proxy () : base ()
		{
		}

		public override NSObject CreateObject (IntPtr handle)
		{
			// Returns null instead of building an object, so any caller of CreateObject on this
			// proxy must be ready for null.
			return null;
		}

		public override IntPtr GetClassHandle (ref bool isCoreClass)
		{
			// Set to true, unlike every other proxy in this file.
			isCoreClass = true;
			// The looked-up name has neither the bare form nor the prefix used by the SceneKit
			// delegate proxies.
			return Class.GetHandle ("SceneKit_SCNPhysicsWorld__SCNPhysicsContactDelegate");
		}
	}
}
