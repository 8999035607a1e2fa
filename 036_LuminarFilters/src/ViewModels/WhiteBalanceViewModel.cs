/*
 * Backs the white-balance picker of a filter panel. It keeps two ColorPickerViewModels, one bound
 * to the raw develop effect and one to the common develop effect. ColorPicker exposes whichever
 * matches the filter's IsFilterRaw and starts as the jpg one. The current composer turns picked
 * points into temperature and tint for the active picker, and module navigation is forwarded to
 * that picker. Picking and toggling the picker only act while the filter is expanded.
 */
using System.Windows;
using Common.Core.DataModels.Layers;
using Common.Core.Models.Picker;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Colors;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Logics;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Filters;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;
using Prism.Events;

using Common.ImageProcessing;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Controls;

using Common.Settings;

using Common.Settings.FeaturesDiscoverability;

using Luminar.Filters.ViewModels.BaseEffects;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.ImageProcessing.Tools;
using Common.Infrastructure.ImageProcessing.Data.ViewSettings;

using Common.ImageProcessing.PipelineServices.Abstract;

using Common.Infrastructure.Logics.Extensions;
namespace Luminar.Filters.ViewModels
{
    public class WhiteBalanceViewModel : BaseFilterItem
    {
        private readonly PickerModel _pickerModel;
        private readonly Common.Infrastructure.ImageProcessing.IImageComposerStorage _composerStorage;
        private readonly ColorPickerViewModel _rawColorPicker;
        private readonly ColorPickerViewModel _jpgColorPicker;
        private readonly IEventAggregator _eventAggregator;

        private DelegateCommand _showPickerCommand;

        private ColorPickerViewModel _colorPicker;
        private FilterModel _filterModel;
        /// <summary>
        /// Swapped by CheckVisibilityElements; the handlers below always use whichever picker is
        /// current at that moment.
        /// </summary>
        public ColorPickerViewModel ColorPicker
        {
            get => _colorPicker;
            set => SetProperty(ref _colorPicker, value);
        }

        public override bool IsEnabled
        {
            get => base.IsEnabled;
            // Notifies on every assignment, even one that repeats the current value.
            set
            {
                base.IsEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public DelegateCommand ShowPickerCommand => _showPickerCommand ?? (_showPickerCommand = new DelegateCommand(OnShowPicker));

        public WhiteBalanceViewModel(FilterModel filterModel, PickerModel pickerModel, 
            Common.Infrastructure.ImageProcessing.IImageComposerStorage composerStorage)
        {
            _filterModel = filterModel;
            _pickerModel = pickerModel;
            _composerStorage = composerStorage;
            _rawColorPicker = new ColorPickerViewModel(filterModel, DefaultLayerInfo.RawLayerInfo, "MIPLRawDevelopEffect");
            _jpgColorPicker = new ColorPickerViewModel(filterModel, DefaultLayerInfo.JpgLayerInfo, "MIPLDevelopCommonEffectID");
            ColorPicker = _jpgColorPicker;

            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            // Handled on the UI thread; with keepSubscriberReferenceAlive false, Prism holds only
            // a weak reference to this subscriber.
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread, false);
            pickerModel.ColorPickerValueChanged += OnColorPickerValueChanged;
            pickerModel.ShowPickerExecuted += OnShowPicker;

            // Only develop models report header changes, so only they re-evaluate IsEnabled and
            // the raw/jpg picker choice.
            if (filterModel is DevelopFilterModel developModel)
            {
                developModel.HeaderChanged += OnFilterIsRawChanged;
            }
        }

        private void OnFilterIsRawChanged()
        {
            // Enabled follows the raw develop Temperature effect; if that effect isn't found, the
            // item stays enabled.
            IsEnabled = _filterModel.GetEffect("Temperature", "MIPLRawDevelopEffect")?.IsEnabled ?? true;
            CheckVisibilityElements();
        }

        public override void CheckVisibilityElements()
        {
            ColorPicker = _filterModel.IsFilterRaw ? _rawColorPicker : _jpgColorPicker;
        }

        public void OnNavigationToModuleChanged(NavigationToViewEnum view)
        {
            ColorPicker.OnNavigationToModuleChanged(view);
        }

        public void OnColorPickerValueChanged(IntPoint point)
        {
            // Picks are ignored while the filter is collapsed. Otherwise the current composer
            // converts the picked pixel on its current layer into a temperature/tint pair, which
            // the active picker applies.
            if (_filterModel.IsFilterExpand)
            {
                var layerInfo = _composerStorage.CurrentImageComposer.CurrentLayer;
                var temperatureTint = _composerStorage.CurrentImageComposer.GetWhiteBalanceForPickedPoint(layerInfo.Id, point);
                ColorPicker.SetTemperatureTintFromPixel(temperatureTint);
            }
        }

        private void OnShowPicker()
        {
            // Both the command and the model's ShowPickerExecuted land here, and neither toggles
            // the picker while the filter is collapsed.
            if (_filterModel.IsFilterExpand)
            {
                _pickerModel.ToggleShowPicker();
            }
        }
    }
}
