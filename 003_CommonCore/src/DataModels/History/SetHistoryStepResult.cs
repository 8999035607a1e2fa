using System.Collections.Generic;
using System.Drawing;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core.DataModels.History
{
    /// <summary>
    /// What restoring a history step produced: the current layer, crop, orientation, canvas sizes
    /// and the layouts whose mask previews must be rebuilt.
    /// </summary>
    public class SetHistoryStepResult
    {
        public ICropAdjustment CropAdjustment { get; set; }

        public ImageOrientationEnum ImageOrientation { get; set; }

        public List<uint> UpdateMaskPreviewLayoutList { get; set; }

        public ILayer CurrentLayer { get; set; }

        public int CurrentLayerPos { get; set; }

        public Size PreferredCanvasSize { get; set; }

        public Size PreferredCropImageSize { get; set; }
    }
}
