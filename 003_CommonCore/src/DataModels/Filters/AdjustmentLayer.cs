using System.Windows.Media.Imaging;

namespace Common.Core.DataModels.Filters
{
    /// <summary>
    /// One entry of the filters panel, made from an adjustment's info: its name for the current
    /// image, its description, sample images and whether it is shown and a favourite.
    /// </summary>
    public class AdjustmentLayer
    {
        private readonly AdjustmentLayerInfo _info;

        public AdjustmentLayer(AdjustmentLayerInfo info, BitmapSource imageAfter)
        {
            _info = info;
            Name = info.Name;
            ImageBefore = info.ImageBefore;
            ImageAfter = imageAfter;
            IsVisible = true;
        }

        public string Identifier => _info.Identifier;

        public string InfoDescription => _info.InfoDescription;

        public string Name { get; private set; }

        public BitmapSource ImageBefore { get; }

        public BitmapSource ImageAfter { get; }

        public bool IsVisible { get; set; }

        public bool IsFavorite { get; set; }

        /// <summary>
        /// A raw image shows the raw name where the adjustment has one, as the layers manager
        /// names its filters.
        /// </summary>
        public void SetAdjustmentLayerName(bool isRaw)
        {
            Name = isRaw && !string.IsNullOrEmpty(_info.NameRaw) ? _info.NameRaw : _info.Name;
        }
    }
}
