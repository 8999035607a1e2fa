using System.Windows.Media.Imaging;
using Common.MVVM;

namespace Common.BatchProcessing.ViewModels
{
    /// <summary>
    /// An image on the load page; its thumbnail arrives after it is listed.
    /// </summary>
    public class PreviewViewModel : ObservableItem
    {
        private BitmapSource _image;
        private bool _isRaw;

        public PreviewViewModel(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public BitmapSource Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public bool IsRaw
        {
            get => _isRaw;
            set => SetProperty(ref _isRaw, value);
        }
    }
}
