using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using MiplWrapper;
using System.Drawing;
using Common.Core.Processing;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// Callers own instances and must dispose them, since this interface also extends IDisposable.
	/// The add methods return void, so the caller chooses every uint layer, filter and effect id
	/// and passes it in.
	/// </summary>
	public interface IProcessingExtended : IProcessing, IDisposable
	{
		#region layers-effect functions

		/// <summary>
		/// Add layer - adjustment.
		/// </summary>
		/// <param name="idLayer">Layer ID.</param>
		void AddAdjustmentLayer(uint idLayer);

		/// <summary>
		/// Add layer - adjustment.
		/// </summary>
		/// <param name="insertAfterId"> Layer behind which will be inserted in the whole hierarchy.</param>
		/// <param name="idLayer">Layer ID.</param>
		void AddAdjustmentLayer(uint idLayer, uint insertAfterId);

		/// <summary>
		/// Set original image for layers.
		/// </summary>
		/// <param name="miplImage">MIPL image.</param>
		void SetImageAsOriginal(MiplImageData miplImage);

		/// <summary>
		/// Add layer - images.
		/// </summary>
		/// <param name="miplImage">MIPL image.</param>
		void AddImageLayer(IMiplImage miplImage, uint idLayer);

		/// <summary>
		/// Sets the image Mapping mode.
		/// <para>
		/// Non threadsafe. Use operation.
		/// </para>
		/// </summary>
		void SetImageMappingMode(uint layerId, ImageMappingModes imageMappingMode, bool ignoreRotation);
		/// <summary>
		/// Adds an image layer with extra AddLayerParameters. The two-argument overload above takes
		/// none.
		/// </summary>
		void AddImageLayer(IMiplImage miplImage, uint idLayer, AddLayerParameters parameters);

		/// <summary>
		/// Add layer - filter.
		/// </summary>
		/// <param name="idParentLayer">Parent Id.</param>
		/// <param name="idLayer">Layer ID.</param>
		void AddFilterLayer(uint idParentLayer, uint idLayer);

		/// <summary>
		/// Add layer - filter
		/// Insert operation, as first layer in parent
		/// </summary>
		/// <param name="idParentLayer">Parent Id.</param>
		/// <param name="idLayer">Layer ID.</param>
		void AddFilterLayerFirstChild(uint idParentLayer, uint idLayer);

		/// <summary>
		/// Remove layer.
		/// </summary>
		/// <param name="idLayer">Layer ID.</param>
		void RemoveLayer(uint idLayer);

		/// <summary>
		/// Remove filter.
		/// </summary>
		/// <param name="idFilter">Filter ID.</param>
		void RemoveFilter(uint idFilter);

		/// <summary>
		/// Add effect to layer.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="idLayer">Layer ID.</param>
		/// <param name="idEffect">Effect ID.</param>
		/// <param name="nameEffect">Effect name.</param>
		void AddEffect(IMiplImage image, uint idLayer, uint idEffect, string nameEffect);

		/// <summary>
		/// Set a new value for the effect parameter.
		/// </summary>
		/// <param name="idLayer">Layer ID.</param>
		/// <param name="idEffect">Effect ID.</param>
		/// <param name="nameParameter">Parameter ParamName.</param>
		/// <param name="value">Value.</param>
		void SetEffectParameter(uint idLayer, uint idEffect, string nameParameter, float value);

		/// <summary>
		/// Sets the OptionalData parameter for effect.
		/// </summary>
		void SetParameterOptionalData(uint idLayer, uint idEffect, string nameParameter, object optionalData);

		/// <summary>
		/// Reset effects context.
		/// </summary>
		/// <param name="pairs">Origin image and depth field ID for every layer.</param>
		void SetEffectContext(Dictionary<uint, IMiplImage> pairs);

		/// <summary>
		/// Remove effect.
		/// </summary>
		/// <param name="idLayer">Layer ID.</param>
		/// <param name="idEffect">Effect ID.</param>
		void RemoveEffect(uint idLayer, uint idEffect);

		/// <summary>
		/// Get the parameters collection of effect.
		/// </summary>
		/// <param name="idLayer">Layer ID.</param>
		/// <param name="idEffect">Effect ID.</param>
		/// <returns>Collection of parameters of effect.</returns>
		List<IMiplParameter> GetEffectParameters(uint idLayer, uint idEffect);

		/// <summary>
		/// Moves a layer above a specified layer.
		/// </summary>
		/// <param name="idLayer">ID of the layer to move.</param>
		/// <param name="idMovedOver">ID of layer above which moves the specified layer.</param>
		void MoveLayer(uint idLayer, uint idMovedOver);

		/// <summary>
		/// Moves a filter from a different location
		/// </summary>
		/// <param name="idFilter">ID of filter to be moved</param>
		/// <param name="idMovedOver">Final position of filter</param>
		void MoveFilter(uint idFilter, uint idMovedOver);

		/// <summary>
		/// Returns the index, i.e. layer order number for a given parent.
		/// </summary>
		/// <param name="idLayer">Layer ID</param>
		int GetLayerPosition(uint idLayer);

		/// <summary>
		/// Reset all set parameters in filter to default initial values
		/// </summary>
		/// <param name="idFilter">ID of the filter</param>
		void ResetFilterParameters(uint idFilter);

		/// <summary>
		/// Deletes all layers over the current one. For this it must belong to the main list.
		/// </summary>
		/// <param name="idLayer">ID of the layer</param>
		void RemoveAllAboveLayer(uint idLayer);

		/// <summary>
		/// Returns whether layer is enabled.
		/// </summary>
		/// <param name="idLayer">Layer ID</param>
		bool IsLayerEnabled(uint idLayer);

		/// <summary>
		/// Check if layer needs reblend
		/// </summary>
		bool IsLayerNeedBlend(uint idLayer);

		/// <summary>
		/// Chek if layer has "sky" filter
		/// </summary>
		bool IsLayerHasSky(uint idLayer);

		/// <summary>
		/// Set visibility (enabled/disabled) for layer in image manager with idLayer.
		/// </summary>
		/// <param name="idLayer">Layer ID</param>
		/// <param name="enabled">Enabled flag</param>
		void SetLayerEnabled(uint idLayer, bool enabled);

		/// <summary>
		/// Sets layer opacity
		/// </summary>
		/// <param name="idLayer">layer id</param>
		/// <param name="opacity">new opacity value in percent</param>
		void SetLayerOpacity(uint idLayer, float opacity);

		/// <summary>
		/// Sets the amount to the GlassMask filters in the filter graph.
		/// </summary>
		/// <param name="idLayer"> Filter group layer id. </param>
		/// <param name="amount"> Amount value. Fractional range form 0.0 to 1.0. </param>
		void SetFiltersAmount(uint idLayer, float amount);

		/// <summary>
		/// Gets the nesting level of the layer (if = 0 then its standard layer,
		/// </summary>
		uint GetLayerLevel(uint idLayer);
		/// <summary>
		/// Reads back the float set by SetLayerOpacity. IUIController.RaiseLayerOpacityChanged
		/// carries the value as a double.
		/// </summary>
		float GetLayerOpacity(uint idLayer);

		/// <summary>
		/// Sets blendMode current active layer
		/// </summary>
		/// <param name="layerID">Id layer</param>
		/// <param name="blendMode">Blend mode type for layer</param>
		void SetBlendMode(uint layerID, MiplBlendMode blendMode);

		/// <summary>
		/// Get current processed image.
		/// </summary>
		IMiplImage GetCurrentImage(Size size);

		/// <summary>
		/// Get current processed image with crop
		/// </summary>
		IMiplImage GetCurrentCroppedImage();

		/// <summary>
		/// Clear internal cache.
		/// </summary>
		void ClearCache();

		/// <summary>
		/// Set crop for image processing
		/// </summary>
		void SetCropDescription(ICropAdjustment cropAdjustment);

		#endregion

		#region render functions

		/// <summary>
		/// Sets original custom MiplImageProcessor. Useful for Zoom and FitToScreen.
		/// </summary>
		void SetMiplProcessor(MiplImageProcessor processor);

		/// <summary>
		/// Copy original MiplImageProcessor.
		/// </summary>
		MiplImageProcessor CopyMiplImageProcessor();

		/// <summary>
		/// Returns copy of custom MiplImageProcessor for preview instead of original.
		/// </summary>
		MiplImageProcessor CopyMiplImageProcessorForPreview(List<string> noRenderEffectsNames);

		/// <summary>
		/// Renders the image.
		/// </summary>
		/// <param name="operationID">Unique rendering identifier.</param>
		/// <param name="renderSetting">Render settings.</param>
		IRenderResult Render(long operationID, RenderSetting renderSetting);

		/// <summary>
		/// Show layer mask in all render results if mask exists.
		/// </summary>
		/// <param name="idLayer"></param>
		void ShowMaskLayerInResult(uint idLayer);

		#endregion

		#region brush functions

		/// <summary>
		/// The brush calls below take no layer id. The layer is named only when the controller is
		/// created here.
		/// </summary>
		void CreateMiplBrushController(uint idLayer);
		void SetBrushSetting(BrushSettingWrapper brushSetting);
		void SetMaskSetting(MaskSettingWrapper brushSetting);
		void ForceDensityFeatherApplying();
		void SetBrushMode(BrushModeEnum brushMode);
		void StartBrush();
		/// <summary>
		/// Takes a WPF point with double coordinates. The PrepareCloneAndStamp overloads take
		/// System.Drawing rectangle and size types instead.
		/// </summary>
		void Stroke(System.Windows.Point point);
		void FinishBrush();
		void CancelBrush();
		void ResetBrush();
		void SetLayerNeedReblend(uint layerID);
		/// <summary>
		/// The parameterless overload takes no processing rectangle, result size or crop flag. The
		/// next overload takes all three.
		/// </summary>
		IMiplImage PrepareCloneAndStamp();
		IMiplImage PrepareCloneAndStamp(Rectangle imageProcessingRect, Size imageResultSize, bool applyCrop);

		#region Clone and Stamp
		/// <summary>
		/// The clone-and-stamp calls below also take no layer id. The target layer is given only
		/// here.
		/// </summary>
		void CreateMiplCloneAndStampController(uint idLayer);
		void SetCloneAndStampBrushSetting(BrushSettingWrapper brushSetting);
		void SetCloneAndStampBrushMode(BrushModeEnum brushMode);
		/// <summary>
		/// The clone point and the stamp point are set by separate calls, each with its own WPF
		/// point.
		/// </summary>
		void SetClonePoint(System.Windows.Point point);
		void SetStampPoint(System.Windows.Point point);
		void StartCloneAndStampBrush();
		void StrokeCloneAndStamp(System.Windows.Point point);
		/// <summary>
		/// Preview has its own cancel call, separate from CancelCloneAndStampBrush.
		/// </summary>
		void PreviewCloneAndStamp(System.Windows.Point point);
		void CancelPreviewCloneAndStamp();
		void FinishCloneAndStampBrush();
		void CancelCloneAndStampBrush();
		void ResetCloneAndStampBrush();
		IMiplImage GetCloneAndStampFullResult();
		#endregion
		#region gradient functions

		/// <summary>
		/// Both gradient calls take an isPreview flag, so a preview and a final application go
		/// through the same method.
		/// </summary>
		void ApplyLinearGradient(LinearGradientSettingWrapper setting, bool isPreview);
		void ApplyRadialGradient(RadialGradientSettingWrapper setting, bool isPreview);

		#endregion
		#region transform functions

		void SetImageOrientation(ImageOrientationEnum imageOrientationEnum);
		/// <summary>
		/// Takes separate processor settings for the foreground and the background, plus flip and
		/// rotate info, for one layer.
		/// </summary>
		TransformImages PrepareTransform(uint layerID, ImageProcessorSettingsWrapper foregroundSettings, ImageProcessorSettingsWrapper backgroundSettings,
			FlipRotateInfo flipRotateInfo);
		void SetTransformMatrix(uint layerID, AffineTransformWrapper affineTransform);
		/// <summary>
		/// Returns a nullable WPF Matrix, so callers must handle a missing value.
		/// </summary>
		System.Windows.Media.Matrix? GetTransformMatrix(uint idLayer, bool matrixForDoc);

		#endregion
		#region mask functions

		/// <summary>
		/// The mask is read as a List&lt;byte&gt;. SetMask(uint, List&lt;byte&gt;) takes the same
		/// type; the other SetMask overload takes an IMiplMaskImage.
		/// </summary>
		List<byte> GetMask(uint layerID);
		void SetMask(uint layerID, List<byte> compressedMask);
		void ClearMask(uint layerID);
		void RemoveMask(uint layerID);
		void FillMask(uint layerID);
		void CreateMaskWithSize(uint layerID, float value);
		void InvertMask(uint layerID);
		void CopyMask(uint layerID);
		void PasteMask(uint layerID);
		/// <summary>
		/// Returns a WPF BitmapSource and takes flip and rotate info, unlike GetMask, which returns
		/// raw bytes.
		/// </summary>
		BitmapSource GetMaskThumbnail(uint idLayer, FlipRotateInfo flipRotateInfo);

		void SetShowHotPixels(bool show);
		void SetShowColdPixels(bool show);
		void SetOverlayPixelsType(OverlayPixelsTypeEnum pixelsType);
		MiplMaskEmptyParameters GetMaskEmptyParameters(uint layerID);

		IMiplImage PrepareErase();
		IMiplImage PrepareErase(Rectangle imageProcessingRect, Size imageResultSize, bool applyCrop);
		/// <summary>
		/// The progress delegate defaults to null, so callers can leave out progress reporting.
		/// </summary>
		IMiplImage Erase(uint operateOnLayerID, ImageInpaintProgressDelegate progress = null);

		IMiplMaskImage GetLuminosityMask();
		void SetMask(uint layerId, IMiplMaskImage mask);
		#endregion

		#endregion

		#region save functions

		/// <summary>
		/// Exports the image layers and settings, without actualy producing a image file.
		/// </summary>
		/// <param name="parameters">Parameters needed for export session.</param>
		/// <param name="imageProcessorSettings">Image processing settings.</param>
		void ExportImage(MiplExportParameters parameters, ImageProcessorSettingsWrapper imageProcessorSettings);

		/// <summary>
		/// Same export as the overload above, with an explicit list of layers passed in.
		/// </summary>
		void ExportImage(MiplExportParameters parameters, ImageProcessorSettingsWrapper imageProcessorSettings,
			List<ILayer> layers);

		#endregion

		#region BrushCanvas

		void SetBrushImageOrientation(ImageOrientationEnum imageOrientation);
		/// <summary>
		/// Asking whether rendering can be aborted and requesting the abort are separate calls.
		/// </summary>
		bool GetCanAbortRendering();
		void AbortProcessing();

		#endregion

		/// <summary>
		/// Takes the canvas size before the change, plus the texture layers involved.
		/// </summary>
		void ChangeCanvasSize(Size oldCanvasSize, List<ILayer> textureLayers);

		/// <summary>
		/// Get current processed image with crop
		/// </summary>
		IMiplImage GetCurrentImage(RenderSetting renderSetting);
	}
}
