/*
 * Builds render settings for a picker from a caller-given rectangle and size: the rectangle is the
 * region processed and the size its output, at full quality with crop applied, the cache off and
 * the second RenderSetting argument false.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using System.Drawing;

namespace Common.Core.Processing.RenderSettings
{
	internal class PickerSettingsHelper
	{
		public RenderSetting CreateRenderSettingForPicker(FlipRotateInfo flipRotateInfo, Rectangle rect, Size size)
		{
			var imageProcessorSettings = new ImageProcessorSettingsWrapper
			{
				ProcessingROI = rect,
				ProcessingSize = size,
				FinalRect = Rectangle.Empty,
				IsApplyCrop = true,
				IsExportMode = false,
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
