using System.Windows.Media;

namespace MiplWrapper
{
    /// <summary>
    /// A layer's affine transform as the engine takes it, with how it is to be applied.
    /// </summary>
    public class AffineTransformWrapper
    {
        public Matrix Matrix { get; set; } = Matrix.Identity;

        public bool DocumentTransform { get; set; }

        public bool AppendCropTransform { get; set; }

        public System.Drawing.Size PreferredCanvasSize { get; set; }

        public bool IsOriginalLayer { get; set; }

        public bool IsPreviewProcessing { get; set; }

        public static explicit operator AffineTransformWrapper(Matrix matrix)
        {
            return new AffineTransformWrapper { Matrix = matrix };
        }
    }
}
