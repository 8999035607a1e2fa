/*
 * Builds render settings for a preset from a caller-given rectangle and output size; unlike the
 * picker settings it uses preview quality and the cache and passes true as the second
 * RenderSetting argument, rendering Original.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class PresetSettingsHelper
	{
		public RenderSetting CreateRenderSettingForPreset(FlipRotateInfo flipRotateInfo, Rectangle rect, Size size)
		{
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = rect,
				ProcessingSize = size,
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
				IsLensCorrectionPreview = false,
				IsPreviewQuality = true,
				IsUseCache = true
			};
			var renderSettings = new RenderSetting(flipRotateInfo, true)
			{
				ImageProcessorSettings = imageProcessorSettings,
				ImageResultSize = Size.Empty,
				ProcessingRender = ProcessingRenderEnum.Original
			};
			return renderSettings;
		}
	}
}
