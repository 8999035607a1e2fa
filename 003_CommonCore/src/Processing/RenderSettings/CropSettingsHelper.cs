/*
 * Builds render settings for the crop tool in four shapes: brush-style zoom, zoom with rotate and
 * flip, and fit to screen with or without the crop. Zoom settings take the visible rectangle from
 * the image state. Fit-to-screen settings start from the full image, or the crop, sized by
 * GetFlipRotateSize for the current orientation, and fit that to the screen. All but the uncropped
 * fit apply crop and use the cache.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class CropSettingsHelper
	{
		/// <summary>
		/// Matches the brush zoom settings: PartForBrush by default, Original when
		/// isRenderPartImage is false, with the visible rectangle as region and its size passed to
		/// GetZoomImageSize.
		/// </summary>
		public RenderSetting CreateRenderSettingForBrushZoom(IImageState imageState, bool isRenderPartImage = true)
		{
			ProcessingRenderEnum processingRender = ProcessingRenderEnum.PartForBrush;
			if (!isRenderPartImage)
				processingRender = ProcessingRenderEnum.Original;
			Rectangle visibleImageRect = imageState.GetVisibleImageRect();
			Size originalImageSize = visibleImageRect.Size;
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = visibleImageRect,
				ProcessingSize = imageState.GetZoomImageSize(originalImageSize),
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = true
			};
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = processingRender
			};
			return renderSettings;
		}

		public RenderSetting CreateRenderSettingForFitToScreen(ProcessingRenderEnum processingRender, IImageStorage imageStorage, ICropAdjustment cropAdjustment)
		{
			// The base size is what GetFlipRotateSize returns for the full image size under the
			// current orientation; if that is 4000x6000, the ROI becomes (0,0,4000,6000).
			Size targetImageSize = MiplWrapper.MiplFlipRotateHelper.GetFlipRotateSize(imageStorage.ImageInfo.ImageSize, imageStorage.FlipRotateInfo.GetImageOrientation());
			// When a crop exists its size replaces the full image size, so both the ROI and the
			// fit-to-screen size are based on the crop; a null crop keeps the full-image size.
			if (cropAdjustment != null)
				targetImageSize = MiplWrapper.MiplFlipRotateHelper.GetFlipRotateSize(cropAdjustment.CropSize, imageStorage.FlipRotateInfo.GetImageOrientation());
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = new Rectangle(Point.Empty, targetImageSize),
				ProcessingSize = imageStorage.ImageState.GetFitToScreenImageSize(targetImageSize),
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = true
			};
			// The caller picks the render mode, and the flip-rotate state comes from the storage
			// rather than from an image state.
			var renderSettings = new RenderSetting(imageStorage.FlipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = processingRender
			};
			return renderSettings;
		}

		/// <summary>
		/// The zoom size is computed first and used directly as the processing size, rendered
		/// PartWithRotateAndFlip; a visible rectangle (0,0,800,600) passes 800x600 to
		/// GetZoomImageSize.
		/// </summary>
		public RenderSetting CreateRenderSettingForZoom(IImageState imageState)
		{
			Rectangle visibleImageRect = imageState.GetVisibleImageRect();
			Size originalImageSize = imageState.GetZoomImageSize(visibleImageRect.Size);
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = visibleImageRect,
				ProcessingSize = originalImageSize,
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = true
			};
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.PartWithRotateAndFlip
			};
			return renderSettings;
		}

		public RenderSetting CreateRenderSettingForFitToScreenWithoutCrop(IImageStorage imageStorage)
		{
			// Without flip-rotate info the orientation defaults to None, so a storage lacking it
			// still yields a size.
			ImageOrientationEnum imageOrientation = ImageOrientationEnum.None;
			if (imageStorage.FlipRotateInfo != null)
				imageOrientation = imageStorage.FlipRotateInfo.GetImageOrientation();
			Size targetImageSize = MiplWrapper.MiplFlipRotateHelper.GetFlipRotateSize(imageStorage.ImageInfo.ImageSize, imageOrientation);
			// Crop and cache are both off here, so the whole image is fitted to the screen
			// uncropped and rendered Original.
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = new Rectangle(Point.Empty, targetImageSize),
				ProcessingSize = imageStorage.ImageState.GetFitToScreenImageSize(targetImageSize),
				FinalRect = Rectangle.Empty,
				IsApplyCrop = false,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = false
			};
			var renderSettings = new RenderSetting(imageStorage.FlipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.Original
			};
			return renderSettings;
		}
	}
}
