using System.Windows.Media.Imaging;

namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// A loaded thumbnail; Image is null when the file could not be read.
    /// </summary>
    public class PreviewData
    {
        public BitmapSource Image { get; set; }

        public bool IsRaw { get; set; }
    }
}
