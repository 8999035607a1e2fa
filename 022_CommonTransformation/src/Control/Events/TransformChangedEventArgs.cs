using System;
using System.Windows.Media;

namespace Common.Transformation.Control.Events
{
    /// <summary>
    /// The transform frame's new placement after the user moved, scaled or turned it.
    /// </summary>
    public class TransformChangedEventArgs : EventArgs
    {
        public TransformChangedEventArgs(Matrix matrix)
        {
            Matrix = matrix;
        }

        public Matrix Matrix { get; }
    }
}
