using System.Collections.Generic;
using System.Linq;

namespace Luminar.DAM.Core.Enums
{
    /// <summary>
    /// The pixel size of each preview size (its longer side), which the previews' cache ids and
    /// files are named by, and the walk from a size down to the next smaller one.
    /// </summary>
    public static class PreviewSizeEnumExtensions
    {
        private static readonly Dictionary<PreviewSizeEnum, int> PixelSizes = new Dictionary<PreviewSizeEnum, int>
        {
            { PreviewSizeEnum.Size120, 120 },
            { PreviewSizeEnum.Preview_120, 120 },
            { PreviewSizeEnum.SizeImportNodePreview, 120 },
            { PreviewSizeEnum.PREVIEW_SIZE_150_SINGLE_IMAGE, 150 },
            { PreviewSizeEnum.SizeImportThumbnail, 200 },
            { PreviewSizeEnum.Preview250, 250 },
            { PreviewSizeEnum.DEFAULT, 300 },
            { PreviewSizeEnum.Size300, 300 },
            { PreviewSizeEnum.SizeImportSmallPreview, 400 },
            { PreviewSizeEnum.Small, 500 },
            { PreviewSizeEnum.ExtensionSidePanelPreviewMedium, 600 },
            { PreviewSizeEnum.PerforomanceShadowSize, 800 },
            { PreviewSizeEnum.Large, 1000 },
            { PreviewSizeEnum.Preview, 1500 },
            { PreviewSizeEnum.PreviewHD, 2160 },
        };

        public static int GetPixelSize(this PreviewSizeEnum previewSize)
        {
            return PixelSizes[previewSize];
        }

        /// <summary>
        /// The largest size of fewer pixels; false at the smallest size.
        /// </summary>
        public static bool TryGetPrevious(this PreviewSizeEnum previewSize, out PreviewSizeEnum previousSize)
        {
            var pixels = previewSize.GetPixelSize();
            var smaller = PixelSizes.Where(x => x.Value < pixels).OrderByDescending(x => x.Value).ToList();
            previousSize = smaller.Count > 0 ? smaller[0].Key : previewSize;
            return smaller.Count > 0;
        }
    }
}
