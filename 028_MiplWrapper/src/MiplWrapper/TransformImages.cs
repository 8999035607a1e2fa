using System.Windows.Media.Imaging;

namespace MiplWrapper
{
    /// <summary>
    /// The images a layer transform is edited over: the layer alone and the image behind it.
    /// </summary>
    public class TransformImages
    {
        public BitmapSource Foreground { get; set; }
        public BitmapSource Background { get; set; }
    }
}
