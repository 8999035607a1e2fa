using System.Collections.Generic;
using System.Drawing;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core.DataModels.History
{
    /// <summary>
    /// A history snapshot read from its property list: layers, active layer, crop, orientation and
    /// the canvas sizes it was made for.
    /// </summary>
    public class ParsedDocumentState
    {
        public List<HistoryLayerInfo> Layers { get; set; }

        public int CurrentLayerPos { get; set; }

        public ICropAdjustment CropAdjustment { get; set; }

        public ImageOrientationEnum ImageOrientation { get; set; }

        public Size PreferredStateCanvasSize { get; set; }

        public Size PreferredCropImageSize { get; set; }
    }
}
