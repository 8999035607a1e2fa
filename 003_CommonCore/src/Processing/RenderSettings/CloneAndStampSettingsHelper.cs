/*
 * Builds render settings for clone-and-stamp over the visible region at zoom size, with crop
 * applied, full quality and the cache off.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Native.Models;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class CloneAndStampSettingsHelper
	{
		private static ImageResizing _imageResizing;

		public CloneAndStampSettingsHelper()
		{
			_imageResizing = new ImageResizing();
		}

		public RenderSetting CreateRenderSetting(IImageState imageState, ProcessingRenderEnum? processingType = null)
		{
			// A null processingType falls back to Original, so callers can omit it for a plain
			// render.
			var processingRender = processingType ?? ProcessingRenderEnum.Original;
			Rectangle visibleImageRect = imageState.GetVisibleImageRect();
			Size originalImageSize = visibleImageRect.Size;
			// The cache stays off here, unlike the brush and crop zoom settings, which turn it on.
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = visibleImageRect,
				ProcessingSize = imageState.GetZoomImageSize(originalImageSize),
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = false
			};
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = processingRender
			};
			return renderSettings;
		}
	}
}
