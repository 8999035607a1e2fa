/*
 * Wraps a single thumbnail request. The constructors store the path, open flags and optional size;
 * LoadImage opens the thumbnail through its own CommonWrapper and records whether it is raw;
 * GetImage converts the loaded image to a BitmapSource. LoadImage must run before GetImage, and
 * without the size constructor RequestedSize stays 0×0.
 */
using System.Drawing;
using Common.Core.MiplModels;
using MiplWrapper;

namespace Common.Core.Models.Image
{
    public class ThumbnailLoader
    {
        private CommonWrapper _commonWrapper;

        private ImageOpenFlagWrapper _imageOpenFlag;

        public string ImagePath { get; private set; }
        public Size RequestedSize { get; private set; }

        public IMiplImage Image { get; set; }

        public bool IsRaw { get; private set; }
        public ThumbnailLoader(string imagePath, ImageOpenFlagWrapper imageOpenFlag)
        {
            ImagePath = imagePath;
            _imageOpenFlag = imageOpenFlag;
            Init();
        }

        public ThumbnailLoader(string imagePath, Size requestedSize, ImageOpenFlagWrapper imageOpenFlag) : this(imagePath, imageOpenFlag)
        {
            // Runs after the chained constructor, so the wrapper already exists.
            RequestedSize = requestedSize;
        }

        private void Init()
        {
            _commonWrapper = new CommonWrapper();
        }

        public void LoadImage()
        {
            Image = _commonWrapper.OpenThumbnail(ImagePath, RequestedSize, _imageOpenFlag);
            // IsRaw reflects the latest load and is replaced on every call.
            IsRaw = Image.GetIsRaw();
        }

        public System.Windows.Media.Imaging.BitmapSource GetImage()
        {
            return _commonWrapper.GetOriginalImage(Image);
        }
    }
}
