using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Core.Models.Preview
{
    /// <summary>
    /// The pixel size that each preview size is made, cached and named at.
    /// </summary>
    public class PreviewContext
    {
        public int GetPreviewSize(PreviewSizeEnum previewSize)
        {
            return previewSize.GetPixelSize();
        }
    }
}
