/*
 * Lists the lens-correction sliders for the crop panel. The constructor subscribes to
 * LensCorrectionModel.ModelsUpdated and starts with an empty list. On each update, Items is
 * replaced by a new collection: the vertical, horizontal and aspect sliders with a separator
 * between each pair. SetProperty then raises the change notification for the swapped collection.
 */
using Common.Core.DataModels.Layers;
using Common.Filters.Interfaces;
using Common.Infrastructure.Extensions;
using Luminar.Instruments.Models;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.BaseEffects;
using System.Collections.ObjectModel;

namespace Luminar.Instruments.ViewModels.Crop {
    public class ImageTransformViewModel : BaseFilterItem {
		public ObservableCollection<IFilterItem> Items
		{
			get => _items;
            private set => SetProperty(ref _items, value);
		}

        public ImageTransformViewModel(LensCorrectionModel lensCorrectionModel) {
			// OrThrowIfNull rejects a null model before the event subscription below uses it.
			_lensCorrectionModel = lensCorrectionModel.OrThrowIfNull(nameof(lensCorrectionModel));
			_lensCorrectionModel.ModelsUpdated += OnModelsUpdated;
			Items = new ObservableCollection<IFilterItem>();
		}

        private void OnModelsUpdated() {
			// The slider models are passed as they stand, including null when the document has no
			// lens-correction filter.
			Items = new ObservableCollection<IFilterItem> {
				new SliderViewModel(_lensCorrectionModel.VerticalSliderModel, null),
				new MarginItemViewModel(MarginItemsEnum.Separator, null),
				new SliderViewModel(_lensCorrectionModel.HorizontalSliderModel, null),
				new MarginItemViewModel(MarginItemsEnum.Separator, null),
				new SliderViewModel(_lensCorrectionModel.AspectSliderModel, null),
			};
		}

		private readonly LensCorrectionModel _lensCorrectionModel;
        private ObservableCollection<IFilterItem> _items;
	}
}
