/*
 * Builds render settings for batch work from a flip-rotate state, a source size and a target size.
 * Both methods process the whole image, from the origin at the original size, scaled to the target
 * size, with crop applied, no cache and the second RenderSetting argument false; they differ only
 * in quality and export mode.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class BatchSettingsHelper
	{
		/// <summary>
		/// Preview variant: preview quality on and export mode off.
		/// </summary>
		public RenderSetting CreateRenderSettingForPreview(FlipRotateInfo flipRotateInfo, Size originalSize, Size targetSize)
		{
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = new Rectangle(Point.Empty, originalSize),
				ProcessingSize = targetSize,
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = true,
				IsUseCache = false
			};
			var renderSettings = new RenderSetting(flipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.Original
			};
			return renderSettings;
		}

		/// <summary>
		/// Full variant: export mode on and preview quality off.
		/// </summary>
		public RenderSetting CreateRenderSetting(FlipRotateInfo flipRotateInfo, Size originalSize, Size targetSize)
		{
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = new Rectangle(Point.Empty, originalSize),
				ProcessingSize = targetSize,
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = true,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = false
			};
			var renderSettings = new RenderSetting(flipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.Original
			};
			return renderSettings;
		}
	}
}
