/*
 * Builds render settings for brush work from the current image state, either for the visible
 * region at zoom size or for the whole image fitted to the screen. Both apply crop, use the cache
 * and render at full quality, and the flip-rotate state comes from the image state.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class BrushSettingsHelper
	{
		/// <summary>
		/// The visible rectangle is both the region processed and the base for the zoom size; a
		/// rectangle at (100,50) of size 400x300 gives that ROI and passes 400x300 to
		/// GetZoomImageSize. False for isRenderPartImage renders Original instead of PartForBrush.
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

		public RenderSetting CreateRenderSettingForBrushFitToScreen(IImageState imageState)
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
			// Unlike the zoom variant, this passes true as the second RenderSetting argument and
			// renders VisibleFitToScreen over the whole image.
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, true)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.VisibleFitToScreen
			};
			return renderSettings;
		}
	}
}
