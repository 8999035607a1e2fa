using System.Windows.Media;

namespace Common.Core.DataModels.Parameters
{
    /// <summary>
    /// A layer's new transform and how it is to be applied.
    /// </summary>
    public class SetTransformMatrixParameters
    {
        public uint LayerID { get; set; }

        public Matrix Matrix { get; set; }

        /// <summary>
        /// The transform was read from a document rather than made in the editor.
        /// </summary>
        public bool TransformFromDoc { get; set; }

        public bool AppendCropTransform { get; set; }

        public System.Drawing.Size PreferredCanvasSize { get; set; }

        public bool IsOriginalLayer { get; set; }

        public bool IsPreviewProcessing { get; set; }
    }
}
