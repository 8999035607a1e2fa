/*
 * Spacer in a filter's item list whose vertical offset comes from the enum value; its visibility
 * can be limited to one layer info.
 */
using Common.Infrastructure.ImageProcessing.Layers;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels
{
    public class MarginItemViewModel : BaseFilterItem
    {
        /// <summary>
        /// When set, the spacer is visible only for an equal layer info; null means visible for
        /// every layer.
        /// </summary>
        private readonly LayerInfo? _layerInfo;

        private bool _isShowed;

        public double VerticalOffset { get; }

        public bool IsShowed
        {
            get => _isShowed;
            set => SetProperty(ref _isShowed, value);
        }

        public MarginItemViewModel(MarginItemsEnum verticalOffset, LayerInfo? layerInfo = null)
        {
            _layerInfo = layerInfo;
            // The enum member's numeric value is used directly as the offset.
            VerticalOffset = (int)verticalOffset;
            IsShowed = true;
        }

        public override bool GetIsVisible(LayerInfo layerInfo)
        {
            if (_layerInfo != null)
                return layerInfo == (LayerInfo)_layerInfo;

            return true;
        }

        public override void SetIsVisible(bool isVisible)
        {
            IsShowed = isVisible;
        }
    }
}
