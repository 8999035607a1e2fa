using System.Windows.Media.Imaging;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layout whose mask changed, and the mask's new preview image.
    /// </summary>
    public class MaskChangedParameters
    {
        public MaskChangedParameters(uint idLayer, BitmapSource image)
        {
            IdLayer = idLayer;
            Image = image;
        }

        public uint IdLayer { get; }

        public BitmapSource Image { get; }
    }
}
