/*
 * Turns a raw native handle into a managed wrapper object. Each sealed class here derives from
 * INativeObjectProxyAttribute and overrides CreateObject so that, given an nint af and a bool ag,
 * it builds one specific wrapper type. Every class is also marked with itself as an attribute, so
 * each type carries its own proxy attribute. The classes hold no fields, share no state and need
 * no call order. Each CreateObject call converts af to NativeHandle, passes ag through unchanged
 * and returns a fresh wrapper typed as INativeObject.
 */
using ObjCRuntime;

namespace CoreImage {

	#region Protocol wrappers

	/// <summary>
	/// The attribute here is the class itself, so reflection over
	/// CIAztecCodeGeneratorProtocolWrapper_Proxy finds this same proxy attribute type on it.
	/// </summary>
	[CIAztecCodeGeneratorProtocolWrapper_Proxy]
	public sealed class CIAztecCodeGeneratorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		/// <summary>
		/// Worked example: with af = 0x1000 and ag = true this returns new
		/// CIAztecCodeGeneratorProtocolWrapper((NativeHandle) 0x1000, true), seen by the caller
		/// only as INativeObject.
		/// </summary>
		public override INativeObject CreateObject(nint af, bool ag)
		{
			// The explicit cast keeps the numeric value of af. Nothing here checks for zero, so a
			// zero af reaches the wrapper constructor as it is.
			return new CIAztecCodeGeneratorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBarcodeGeneratorProtocolWrapper_Proxy]
	public sealed class CIBarcodeGeneratorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		/// <summary>
		/// ag is handed to the constructor untouched; this method neither reads nor changes it.
		/// </summary>
		public override INativeObject CreateObject(nint af, bool ag)
		{
			// new runs on every call and nothing is cached, so two calls with the same af give two
			// distinct wrapper objects over one handle.
			return new CIBarcodeGeneratorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBarsSwipeTransitionProtocolWrapper_Proxy]
	public sealed class CIBarsSwipeTransitionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			// With af = 0x2000 and ag = false the result is a CIBarsSwipeTransitionProtocolWrapper
			// built from handle 0x2000 with the flag false.
			return new CIBarsSwipeTransitionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBicubicScaleTransformProtocolWrapper_Proxy]
	public sealed class CIBicubicScaleTransformProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			// There is no try or catch, so any exception thrown by the wrapper constructor passes
			// straight out of CreateObject to its caller.
			return new CIBicubicScaleTransformProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBlendWithMaskProtocolWrapper_Proxy]
	public sealed class CIBlendWithMaskProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBlendWithMaskProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBloomProtocolWrapper_Proxy]
	public sealed class CIBloomProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBloomProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBlurredRectangleGeneratorProtocolWrapper_Proxy]
	public sealed class CIBlurredRectangleGeneratorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBlurredRectangleGeneratorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBlurredRoundedRectangleGeneratorProtocolWrapper_Proxy]
	public sealed class CIBlurredRoundedRectangleGeneratorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBlurredRoundedRectangleGeneratorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBokehBlurProtocolWrapper_Proxy]
	public sealed class CIBokehBlurProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBokehBlurProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBoxBlurProtocolWrapper_Proxy]
	public sealed class CIBoxBlurProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBoxBlurProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBumpDistortionLinearProtocolWrapper_Proxy]
	public sealed class CIBumpDistortionLinearProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBumpDistortionLinearProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIBumpDistortionProtocolWrapper_Proxy]
	public sealed class CIBumpDistortionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIBumpDistortionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICannyEdgeDetectorProtocolWrapper_Proxy]
	public sealed class CICannyEdgeDetectorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICannyEdgeDetectorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICheckerboardGeneratorProtocolWrapper_Proxy]
	public sealed class CICheckerboardGeneratorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICheckerboardGeneratorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICircleSplashDistortionProtocolWrapper_Proxy]
	public sealed class CICircleSplashDistortionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICircleSplashDistortionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICircularScreenProtocolWrapper_Proxy]
	public sealed class CICircularScreenProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICircularScreenProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICircularWrapProtocolWrapper_Proxy]
	public sealed class CICircularWrapProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICircularWrapProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICmykHalftoneProtocolWrapper_Proxy]
	public sealed class CICmykHalftoneProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICmykHalftoneProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICode128BarcodeGeneratorProtocolWrapper_Proxy]
	public sealed class CICode128BarcodeGeneratorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICode128BarcodeGeneratorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorAbsoluteDifferenceProtocolWrapper_Proxy]
	public sealed class CIColorAbsoluteDifferenceProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorAbsoluteDifferenceProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorClampProtocolWrapper_Proxy]
	public sealed class CIColorClampProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorClampProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorControlsProtocolWrapper_Proxy]
	public sealed class CIColorControlsProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorControlsProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorCrossPolynomialProtocolWrapper_Proxy]
	public sealed class CIColorCrossPolynomialProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorCrossPolynomialProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorCubeProtocolWrapper_Proxy]
	public sealed class CIColorCubeProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorCubeProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorCubesMixedWithMaskProtocolWrapper_Proxy]
	public sealed class CIColorCubesMixedWithMaskProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorCubesMixedWithMaskProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorCubeWithColorSpaceProtocolWrapper_Proxy]
	public sealed class CIColorCubeWithColorSpaceProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorCubeWithColorSpaceProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorCurvesProtocolWrapper_Proxy]
	public sealed class CIColorCurvesProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorCurvesProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorInvertProtocolWrapper_Proxy]
	public sealed class CIColorInvertProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorInvertProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorMapProtocolWrapper_Proxy]
	public sealed class CIColorMapProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorMapProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorMatrixProtocolWrapper_Proxy]
	public sealed class CIColorMatrixProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorMatrixProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorMonochromeProtocolWrapper_Proxy]
	public sealed class CIColorMonochromeProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorMonochromeProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorPolynomialProtocolWrapper_Proxy]
	public sealed class CIColorPolynomialProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorPolynomialProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorPosterizeProtocolWrapper_Proxy]
	public sealed class CIColorPosterizeProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorPosterizeProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorThresholdOtsuProtocolWrapper_Proxy]
	public sealed class CIColorThresholdOtsuProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorThresholdOtsuProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColorThresholdProtocolWrapper_Proxy]
	public sealed class CIColorThresholdProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColorThresholdProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIColumnAverageProtocolWrapper_Proxy]
	public sealed class CIColumnAverageProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIColumnAverageProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIComicEffectProtocolWrapper_Proxy]
	public sealed class CIComicEffectProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIComicEffectProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICompositeOperationProtocolWrapper_Proxy]
	public sealed class CICompositeOperationProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICompositeOperationProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIConvertLabProtocolWrapper_Proxy]
	public sealed class CIConvertLabProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIConvertLabProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIConvolutionProtocolWrapper_Proxy]
	public sealed class CIConvolutionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIConvolutionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICopyMachineTransitionProtocolWrapper_Proxy]
	public sealed class CICopyMachineTransitionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICopyMachineTransitionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICoreMLModelProtocolWrapper_Proxy]
	public sealed class CICoreMLModelProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICoreMLModelProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CICrystallizeProtocolWrapper_Proxy]
	public sealed class CICrystallizeProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CICrystallizeProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDepthOfFieldProtocolWrapper_Proxy]
	public sealed class CIDepthOfFieldProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDepthOfFieldProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDepthToDisparityProtocolWrapper_Proxy]
	public sealed class CIDepthToDisparityProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDepthToDisparityProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDiscBlurProtocolWrapper_Proxy]
	public sealed class CIDiscBlurProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDiscBlurProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDisintegrateWithMaskTransitionProtocolWrapper_Proxy]
	public sealed class CIDisintegrateWithMaskTransitionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDisintegrateWithMaskTransitionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDisparityToDepthProtocolWrapper_Proxy]
	public sealed class CIDisparityToDepthProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDisparityToDepthProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDisplacementDistortionProtocolWrapper_Proxy]
	public sealed class CIDisplacementDistortionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDisplacementDistortionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDissolveTransitionProtocolWrapper_Proxy]
	public sealed class CIDissolveTransitionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDissolveTransitionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDistanceGradientFromRedMaskProtocolWrapper_Proxy]
	public sealed class CIDistanceGradientFromRedMaskProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDistanceGradientFromRedMaskProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDitherProtocolWrapper_Proxy]
	public sealed class CIDitherProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDitherProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDocumentEnhancerProtocolWrapper_Proxy]
	public sealed class CIDocumentEnhancerProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDocumentEnhancerProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDotScreenProtocolWrapper_Proxy]
	public sealed class CIDotScreenProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDotScreenProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIDrosteProtocolWrapper_Proxy]
	public sealed class CIDrosteProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIDrosteProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIEdgePreserveUpsampleProtocolWrapper_Proxy]
	public sealed class CIEdgePreserveUpsampleProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIEdgePreserveUpsampleProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIEdgesProtocolWrapper_Proxy]
	public sealed class CIEdgesProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIEdgesProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIEdgeWorkProtocolWrapper_Proxy]
	public sealed class CIEdgeWorkProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIEdgeWorkProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIEightfoldReflectedTileProtocolWrapper_Proxy]
	public sealed class CIEightfoldReflectedTileProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIEightfoldReflectedTileProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIExposureAdjustProtocolWrapper_Proxy]
	public sealed class CIExposureAdjustProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIExposureAdjustProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIFalseColorProtocolWrapper_Proxy]
	public sealed class CIFalseColorProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIFalseColorProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIFilterConstructorWrapper_Proxy]
	public sealed class CIFilterConstructorWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			// A CIFilterConstructorWrapper made from af = 0x3000 and ag = true gets handle 0x3000
			// and flag true, exactly as the protocol wrappers do.
			return new CIFilterConstructorWrapper((NativeHandle) af, ag);
		}
	}

	[CIFilterProtocolWrapper_Proxy]
	public sealed class CIFilterProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIFilterProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIFlashTransitionProtocolWrapper_Proxy]
	public sealed class CIFlashTransitionProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIFlashTransitionProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIFourCoordinateGeometryFilterProtocolWrapper_Proxy]
	public sealed class CIFourCoordinateGeometryFilterProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIFourCoordinateGeometryFilterProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIFourfoldReflectedTileProtocolWrapper_Proxy]
	public sealed class CIFourfoldReflectedTileProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIFourfoldReflectedTileProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIFourfoldRotatedTileProtocolWrapper_Proxy]
	public sealed class CIFourfoldRotatedTileProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIFourfoldRotatedTileProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIFourfoldTranslatedTileProtocolWrapper_Proxy]
	public sealed class CIFourfoldTranslatedTileProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIFourfoldTranslatedTileProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIGaborGradientsProtocolWrapper_Proxy]
	public sealed class CIGaborGradientsProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIGaborGradientsProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIGammaAdjustProtocolWrapper_Proxy]
	public sealed class CIGammaAdjustProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			return new CIGammaAdjustProtocolWrapper((NativeHandle) af, ag);
		}
	}

	[CIGaussianBlurProtocolWrapper_Proxy]
	public sealed class CIGaussianBlurProtocolWrapper_Proxy : INativeObjectProxyAttribute {
		public override INativeObject CreateObject(nint af, bool ag)
		{
			// As in every proxy here, the wrapper is returned straight away, with no extra setup
			// after construction.
			return new CIGaussianBlurProtocolWrapper((NativeHandle) af, ag);
		}
	}

	#endregion
}
