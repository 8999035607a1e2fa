using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Processing.RenderSettings;
using Common.Infrastructure.Events.PickerEvents;

namespace Common.Core.Models.Picker
{
    /// <summary>
    /// Reads the colours around the colour picker from the document as it is rendered now: a square of pixels centred on the picker, sent row after row to PreviewMatrixDataChanged while the picker is on.
    /// </summary>
    public class PickerUpdateModel
    {
        /// <summary>
        /// Pixels on each side of the square.
        /// </summary>
        public const int MatrixSide = 5;

        private readonly PickerSettingsHelper _pickerSettingsHelper = new PickerSettingsHelper();
        private volatile bool _isRunning;
        private Point _position;

        public PickerUpdateModel(ProcessingSettings processingSettings)
        {
            ProcessingSettings = processingSettings;
        }

        public ProcessingSettings ProcessingSettings { get; }

        public Action<List<ColorData>> PreviewMatrixDataChanged { get; set; }

        /// <summary>
        /// Turns the picker on and reads the colours at its position.
        /// </summary>
        public Task<bool> StartUpdateAsync(IImageDocument document)
        {
            _isRunning = true;
            return UpdateAsync(document);
        }

        public void StopUpdate(IImageDocument document)
        {
            _isRunning = false;
        }

        /// <summary>
        /// Moves the picker to a pixel of the original image and, while it is on, reads the colours there.
        /// </summary>
        public void GetPickerMatrix(IImageDocument document, Point pixelPosition)
        {
            _position = pixelPosition;
            if (_isRunning)
            {
                _ = UpdateAsync(document);
            }
        }

        private async Task<bool> UpdateAsync(IImageDocument document)
        {
            var imageSize = document.ImageStorage.ImageInfo?.CurrentImageSize ?? Size.Empty;
            var rect = Rectangle.Intersect(
                new Rectangle(_position.X - MatrixSide / 2, _position.Y - MatrixSide / 2, MatrixSide, MatrixSide),
                new Rectangle(Point.Empty, imageSize));
            if (rect.IsEmpty)
            {
                return false;
            }

            var setting = _pickerSettingsHelper.CreateRenderSettingForPicker(document.ImageStorage.FlipRotateInfo, rect, rect.Size);
            var result = await document.ProcessingManager.AddRenderOperationLowAsync(setting);
            var image = result?.ImageCurrent?.Image;
            if (image == null || !_isRunning)
            {
                return false;
            }

            PreviewMatrixDataChanged?.Invoke(ReadColors(image));
            return true;
        }

        private static List<ColorData> ReadColors(BitmapSource image)
        {
            var bgra = new FormatConvertedBitmap(image, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            var stride = bgra.PixelWidth * 4;
            var pixels = new byte[stride * bgra.PixelHeight];
            bgra.CopyPixels(pixels, stride, 0);
            var colors = new List<ColorData>();
            for (var i = 0; i < pixels.Length; i += 4)
            {
                colors.Add(new ColorData(System.Windows.Media.Color.FromArgb(pixels[i + 3], pixels[i + 2], pixels[i + 1], pixels[i])));
            }

            return colors;
        }
    }
}
