using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;

namespace Common.Transform.Models
{
    /// <summary>
    /// The free transform of the current image layer, shared by the transform view and its
    /// toolbar: the layer's matrix as it is edited (angle, flips, drags), the images the view
    /// shows, and applying the matrix to the layer when the step closes.
    /// </summary>
    public class TransformModel
    {
        private readonly IRenderManager _renderManager;
        private readonly ILayersManager _layersManager;
        private IImageDocument _document;
        private ILayer _layer;
        private Matrix _matrix = Matrix.Identity;
        private double _angle;

        public event Action<double> AngleChanged;
        public event Action<Size> SizeChanged;
        public event Action Reset;
        public event Action<bool> IsLockChanged;
        public event Action<Matrix> TransformMatrixUpdated;
        public event Action<BitmapSource> BackgroundImageUpdated;
        public event Action<BitmapSource> ForegroundImageUpdated;
        public event Action FlipHorizontal;
        public event Action FlipVertical;

        public TransformModel(IRenderManager renderManager, ILayersManager layersManager)
        {
            _renderManager = renderManager;
            _layersManager = layersManager;
        }

        /// <summary>
        /// Size of the whole image, in which the layer is placed.
        /// </summary>
        public Size ViewboxSize { get; private set; }

        /// <summary>
        /// Pixel size of the layer being transformed.
        /// </summary>
        public System.Drawing.Size TextureSize { get; private set; }

        public void NavigateTo(IImageDocument document)
        {
            _document = document;
            _layer = null;
            _matrix = Matrix.Identity;
            _angle = 0;
            var imageSize = document.ImageStorage.ImageInfo.CurrentImageSize;
            ViewboxSize = new Size(imageSize.Width, imageSize.Height);
            TextureSize = document.CurrentLayer.GetImageSize();
        }

        /// <summary>
        /// Renders the layer and the image behind it for the view, and starts from the matrix the
        /// layer already has. Nothing is prepared when the document has no image layer at or
        /// above the current one.
        /// </summary>
        public async Task PrepareTransform()
        {
            var images = await _layersManager.PrepareTransformAsync(_document, _document.CurrentLayer.ID);
            if (images == null)
            {
                return;
            }

            _layer = images.ForegroundImageLayer;
            ForegroundImageUpdated?.Invoke(images.ForegroundImage);
            BackgroundImageUpdated?.Invoke(images.BackgroundImage);
            UpdateMatrix(await _layersManager.GetTransformMatrix(_document, _layer.ID, false) ?? Matrix.Identity);
        }

        /// <summary>
        /// Writes the last matrix to the layer, with its history step.
        /// </summary>
        public async Task ApplyLastMatrix()
        {
            if (_layer == null)
            {
                return;
            }

            await _document.LayersService.SetTransformMatrixAsync(_document, _layer.ID, _matrix, _renderManager.GetCancellationToken());
        }

        public Task ResetTransform()
        {
            _matrix = Matrix.Identity;
            _angle = 0;
            Reset?.Invoke();
            AngleChanged?.Invoke(0);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Turns the layer about its centre by the difference from the last angle.
        /// </summary>
        public void SetAngle(double angle)
        {
            if (_angle == angle)
            {
                return;
            }

            var center = _matrix.Transform(GetTextureCenter());
            _matrix.RotateAt(angle - _angle, center.X, center.Y);
            _angle = angle;
            AngleChanged?.Invoke(angle);
            UpdateMatrix(_matrix);
        }

        /// <summary>
        /// Mirrors the layer's own picture before its rotation, so a layer turned by an angle
        /// looks turned by the opposite angle once mirrored.
        /// </summary>
        public void SetHorizontalFlip()
        {
            var center = GetTextureCenter();
            _matrix.ScaleAtPrepend(-1, 1, center.X, center.Y);
            FlipHorizontal?.Invoke();
            UpdateMatrix(_matrix);
        }

        public void SetVerticalFlip()
        {
            var center = GetTextureCenter();
            _matrix.ScaleAtPrepend(1, -1, center.X, center.Y);
            FlipVertical?.Invoke();
            UpdateMatrix(_matrix);
        }

        public void SetSize(Size size)
        {
            SizeChanged?.Invoke(size);
        }

        public void SetLockCropSize(bool isLock)
        {
            IsLockChanged?.Invoke(isLock);
        }

        /// <summary>
        /// Keeps the matrix the view made by dragging the layer.
        /// </summary>
        public void StoreTransformMatrix(Matrix matrix)
        {
            _matrix = matrix;
        }

        private void UpdateMatrix(Matrix matrix)
        {
            _matrix = matrix;
            TransformMatrixUpdated?.Invoke(matrix);
        }

        private Point GetTextureCenter()
        {
            return new Point(TextureSize.Width / 2.0, TextureSize.Height / 2.0);
        }
    }
}
