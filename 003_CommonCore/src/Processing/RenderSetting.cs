using System;
using System.Drawing;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

namespace Common.Core.Processing
{
    /// <summary>
    /// What one render produces: the region and size processed, the result size, what is rendered and the orientation. Two settings that ask for the same render are equal, so queued duplicates can be merged.
    /// </summary>
    public class RenderSetting : IRenderSetting, IEquatable<RenderSetting>
    {
        private readonly bool _isRenderAbortable;

        public RenderSetting(FlipRotateInfo flipRotateInfo, bool isRenderAbortable)
        {
            FlipRotateInfo = flipRotateInfo;
            _isRenderAbortable = isRenderAbortable;
        }

        public ImageProcessorSettingsWrapper ImageProcessorSettings { get; set; }

        public ProcessingRenderEnum ProcessingRender { get; set; }

        public Size ImageResultSize { get; set; }

        public FlipRotateInfo FlipRotateInfo { get; }

        /// <summary>
        /// An abortable render may be dropped when a newer render of the same setting is queued.
        /// </summary>
        public bool GetIsRenderAbortable()
        {
            return _isRenderAbortable;
        }

        public bool Equals(RenderSetting other)
        {
            if (other is null)
            {
                return false;
            }

            var settings = ImageProcessorSettings;
            var otherSettings = other.ImageProcessorSettings;
            var sameSettings = settings == null || otherSettings == null
                ? settings == otherSettings
                : settings.ProcessingROI == otherSettings.ProcessingROI
                  && settings.ProcessingSize == otherSettings.ProcessingSize
                  && settings.FinalRect == otherSettings.FinalRect
                  && settings.IsApplyCrop == otherSettings.IsApplyCrop
                  && settings.IsExportMode == otherSettings.IsExportMode
                  && settings.IsLensCorrectionPreview == otherSettings.IsLensCorrectionPreview
                  && settings.IsPreviewQuality == otherSettings.IsPreviewQuality
                  && settings.IsUseCache == otherSettings.IsUseCache;
            return sameSettings
                   && ProcessingRender == other.ProcessingRender
                   && ImageResultSize == other.ImageResultSize
                   && _isRenderAbortable == other._isRenderAbortable
                   && FlipRotateInfo?.GetImageOrientation() == other.FlipRotateInfo?.GetImageOrientation();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RenderSetting);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ProcessingRender, ImageResultSize, ImageProcessorSettings?.ProcessingROI, ImageProcessorSettings?.ProcessingSize);
        }
    }
}
