/*
 * Builds export render settings: the whole current image, from the origin at CurrentImageSize,
 * processed in export mode at the requested result size, with crop applied and no cache.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class ExportSettingsHelper
	{
		public RenderSetting CreateRenderSettingForExport(IImageStorage imageStorage, Size resultSize)
		{
			Size originalImageSize = imageStorage.ImageInfo.CurrentImageSize;
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = new Rectangle(Point.Empty, originalImageSize),
				ProcessingSize = resultSize,
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = true,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = false,
				IsUseCache = false
			};
			// resultSize is set as both the processing size and the result image size, so a
			// 1920x1280 request puts 1920x1280 in both places.
			var renderSettings = new RenderSetting(imageStorage.FlipRotateInfo, false)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = resultSize,
				ProcessingRender = ProcessingRenderEnum.Original
			};
			return renderSettings;
		}
	}
}
