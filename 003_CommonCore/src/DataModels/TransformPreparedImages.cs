using System.Windows.Media.Imaging;
using Common.Core.Interfaces;

namespace Common.Core.DataModels
{
    /// <summary>
    /// What a layer transform is edited over: the layer, its image alone and the image behind it.
    /// </summary>
    public class TransformPreparedImages
    {
        public ILayer ForegroundImageLayer { get; set; }

        public BitmapSource ForegroundImage { get; set; }

        public BitmapSource BackgroundImage { get; set; }
    }
}
