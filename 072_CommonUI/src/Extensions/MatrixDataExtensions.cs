using System.Windows.Media;
using Common.ImageProcessing.Primitives;

namespace Common.UI.Extensions
{
    /// <summary>
    /// The engine's transform data as the matrix the views draw with.
    /// </summary>
    public static class MatrixDataExtensions
    {
        public static Matrix ToMatrix(this MatrixData matrixData) =>
            new Matrix(matrixData.M11, matrixData.M12, matrixData.M21, matrixData.M22, matrixData.OffsetX, matrixData.OffsetY);
    }
}
