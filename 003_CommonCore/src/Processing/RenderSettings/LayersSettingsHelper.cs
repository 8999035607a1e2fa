/*
 * Builds render settings for the layers view: the visible region at zoom size, the whole image
 * fitted to the screen, and a low-resolution pass. A one-shot lens-correction preview flag is set
 * from the effect and parameter being edited, then read and cleared by the next low-resolution
 * settings, so SetIsLensCorrectionPreviewFlag must come before CreateRenderSettingForLow for the
 * flag to take effect.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class LayersSettingsHelper
	{
		/// <summary>
		/// Only this effect name can turn the lens-correction preview on; any other name clears it.
		/// </summary>
		private const string LensCorrectionEffectName = "MIPLLensCorrectionEffect";
		private bool _isLensCorrectionPreview;

		public void SetIsLensCorrectionPreviewFlag(string effectName, string parameterName)
		{
			if (effectName != LensCorrectionEffectName)
			{
				_isLensCorrectionPreview = false;
				return;
			}
			// Vignette parameters keep the flag off even for the lens-correction effect; every
			// other parameter of that effect turns it on.
			if (parameterName == "Vignette" || parameterName == "Vignette Midpoint")
			{
				_isLensCorrectionPreview = false;
				return;
			}
			_isLensCorrectionPreview = true;
		}

		public bool IsCanProcessingZoom(IImageState imageState)
		{
			// A grid of 0x0, or WPF's Size.Empty with negative-infinite dimensions, both count as
			// no grid, so zoom processing is refused.
			if (imageState.ImageStateInfo.ImagesGridSize == new System.Windows.Size(0, 0) ||
				imageState.ImageStateInfo.ImagesGridSize == System.Windows.Size.Empty)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// isAbortable is forwarded to RenderSetting and defaults to true, while the brush, crop
		/// and mask zoom settings pass false.
		/// </summary>
		public RenderSetting CreateRenderSettingForZoom(IImageState imageState, bool isAbortable = true)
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
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, isAbortable)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.PartWithRotateAndFlip
			};
			return renderSettings;
		}

		/// <summary>
		/// The caller supplies the image size, which becomes the ROI from the origin and the base
		/// for the fit-to-screen size.
		/// </summary>
		public RenderSetting CreateRenderSettingForFitToScreen(IImageState imageState, ProcessingRenderEnum processingRender, Size imageSize, bool isAbortable = true)
		{
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = new Rectangle(Point.Empty, imageSize),
				ProcessingSize = imageState.GetFitToScreenImageSize(imageSize),
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = true
			};
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, isAbortable)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = processingRender
			};
			return renderSettings;
		}

		public RenderSetting CreateRenderSettingForLow(IImageState imageState)
		{
			Rectangle visibleImageRect = imageState.GetVisibleImageRect();
			Size zoomImageSize = imageState.GetZoomImageSize(visibleImageRect.Size);
			// The region is processed at the low size while ImageResultSize is the zoom size; a
			// 1000x800 visible area is processed at GetLowImageSize(1000x800) with the result size
			// set to GetZoomImageSize(1000x800).
			Size lowImageSize = imageState.GetLowImageSize(visibleImageRect.Size);
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = visibleImageRect,
				ProcessingSize = lowImageSize,
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = _isLensCorrectionPreview,
				IsPreviewQuality = true,
				IsUseCache = true
			};
			// Resetting here makes the flag apply to one low pass only; the next low pass is a
			// normal one unless the flag is set again.
			_isLensCorrectionPreview = false;
			var renderSettings = new RenderSetting(imageState.ImageStateInfo.FlipRotateInfo, true)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = zoomImageSize,
				ProcessingRender = ProcessingRenderEnum.Original
			};
			return renderSettings;
		}
	}
}
