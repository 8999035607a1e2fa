/*
 * Builds render settings for mask editing, either the whole image fitted to the screen or the
 * visible region at zoom size; both apply crop, use the cache and render at full quality.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class MaskSettingsHelper
	{
		/// <summary>
		/// Fit-to-screen passes true as the second RenderSetting argument and renders
		/// VisibleFitToScreen from the full image size.
		/// </summary>
		public RenderSetting CreateRenderSettingForFitToScreen(IImageState imageState)
		{
			Size originalImageSize = imageState.GetImageSize();
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = new Rectangle(Point.Empty, originalImageSize),
				ProcessingSize = imageState.GetFitToScreenImageSize(originalImageSize),
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = true
			};
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, true)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.VisibleFitToScreen
			};
			return renderSettings;
		}

		/// <summary>
		/// Zoom passes false there and renders PartWithRotateAndFlip; for a visible rectangle
		/// (200,100,640,480) the ROI is that rectangle and 640x480 goes to GetZoomImageSize.
		/// </summary>
		public RenderSetting CreateRenderSettingForZoom(IImageState imageState)
		{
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
				ProcessingRender = ProcessingRenderEnum.PartWithRotateAndFlip
			};
			return renderSettings;
		}
	}
}
