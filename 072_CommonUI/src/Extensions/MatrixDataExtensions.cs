using System.Windows.Media;
using Common.ImageProcessing.Primitives;

namespace Common.UI.Extensions
{
    public static class MatrixDataExtensions
    {
        /// <summary>
        /// The layer's transform as a WPF matrix; a layer with none has the identity.
        /// </summary>
        public static Matrix ToMatrix(this MatrixData data)
        {
            return data == null
                ? Matrix.Identity
                : new Matrix(data.M11, data.M12, data.M21, data.M22, data.OffsetX, data.OffsetY);
        }
    }
}
