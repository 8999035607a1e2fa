using Common.Core.DataModels.Layers;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Prism.Commands;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// Base of a tool panel that shows a filter model: its name, whether it is changed, enabled,
    /// applicable and unlocked, its mask, and the reset of its adjustments.
    /// </summary>
    public abstract class BaseFilterViewModel : BaseBrushViewModel
    {
        private readonly IMaskNavigator _maskNavigator;
        private bool _isFilterEnabled = true;
        private DelegateCommand<bool?> _showMaskCommand;

        protected BaseFilterViewModel(
            IInstrumentCollapser collapser,
            FilterModel filterModel,
            INavigationManager navigationManager,
            IMaskNavigator maskNavigator,
            ICommonSettings commonSettings,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo)
            : base(collapser, filterModel, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            _maskNavigator = maskNavigator;
            if (_maskNavigator != null)
            {
                _maskNavigator.NavigateToMaskMode += OnNavigateToMaskMode;
            }
        }

        public override string Name => GetModel().Name;

        public virtual string NameOriginal => GetModel().NameOriginal;

        /// <summary>
        /// The panel can be used while the filter applies to the image and the licence and the
        /// installed extensions leave it unlocked.
        /// </summary>
        public override bool IsAccessible => GetModel().IsFilterApplicable && !GetModel().IsLocked;

        public override bool IsFilterApplicable => GetModel().IsFilterApplicable;

        public override bool IsFilterChanged => GetModel().IsFilterChanged();

        public override bool IsFilterEfftectsChanged => GetModel().IsFilterEffectsChanged();

        /// <summary>
        /// Turning the filter off hides its edit on the image, turning it on shows it again.
        /// </summary>
        public override bool IsFilterEnabled
        {
            get => _isFilterEnabled;
            set
            {
                if (SetProperty(ref _isFilterEnabled, value))
                {
                    GetModel().UpdateEnabled(value);
                }
            }
        }

        /// <summary>
        /// Whether the panel is shown at all (a filter of an extension that is not installed is
        /// not).
        /// </summary>
        public virtual bool IsFilterVisible => true;

        public override bool IsMaskVisible => GetModel().BrushSettings.IsMaskVisible;

        public override DelegateCommand<bool?> ShowMaskCommand => _showMaskCommand ??= new DelegateCommand<bool?>(ShowMaskCommandExecute, _ => IsFilterChanged);

        /// <summary>
        /// True while the filter's adjustments are being reset.
        /// </summary>
        protected bool IsResetInProgress { get; private set; }

        /// <summary>
        /// Whether the filter holds a change (a value or a mask) in its edit.
        /// </summary>
        protected bool IsEditChanged => GetModel().IsFilterChanged();

        /// <summary>
        /// Shows the model's values again after they were set from outside the panel.
        /// </summary>
        public virtual void UpdateFilter()
        {
            CheckElementsVisibility();
            RaisePropertyChanged(nameof(IsFilterChanged));
            RaisePropertyChanged(nameof(IsFilterEfftectsChanged));
            RaisePropertyChanged(nameof(IsRemoveEditVisible));
            RaisePropertyChanged(nameof(IsFilterEnabled));
            UpdateMaskCommands();
        }

        /// <summary>
        /// Lets each item decide whether it is shown for the filter's current state; a setting
        /// whose control is made once for raw layers and once for the others shows the one of the
        /// current edit.
        /// </summary>
        public virtual void CheckElementsVisibility()
        {
            var layerInfo = GetModel().IsFilterRaw ? DefaultLayerInfo.RawLayerInfo : DefaultLayerInfo.JpgLayerInfo;
            foreach (var item in Items)
            {
                item?.CheckVisibilityElements();
                ShowForEdit(item, layerInfo);
            }
        }

        private static void ShowForEdit(IFilterItem item, LayerInfo layerInfo)
        {
            if (item == null)
            {
                return;
            }

            if (item.GetIsVisible(DefaultLayerInfo.RawLayerInfo) != item.GetIsVisible(DefaultLayerInfo.JpgLayerInfo))
            {
                item.SetIsVisible(item.GetIsVisible(layerInfo));
            }

            foreach (var subItem in item.GetSubItems())
            {
                ShowForEdit(subItem, layerInfo);
            }
        }

        public virtual void Dispose()
        {
            if (_maskNavigator != null)
            {
                _maskNavigator.NavigateToMaskMode -= OnNavigateToMaskMode;
            }
        }

        /// <summary>
        /// Resets the filter's adjustments.
        /// </summary>
        protected override void DeleteCommandExecute()
        {
            IsResetInProgress = true;
            try
            {
                OnAdjustmentReset();
                GetModel().Delete();
            }
            finally
            {
                IsResetInProgress = false;
            }

            UpdateFilter();
        }

        protected override void IsUseCommandExecute(bool? isUse)
        {
            IsFilterEnabled = isUse ?? !IsFilterEnabled;
        }

        /// <summary>
        /// Called as the filter's adjustments are reset, before the reset changes its edit.
        /// </summary>
        protected virtual void OnAdjustmentReset()
        {
        }

        protected void UpdateMaskCommands()
        {
            RaisePropertyChanged(nameof(IsMaskVisible));
            ShowMaskCommand.RaiseCanExecuteChanged();
        }

        private void ShowMaskCommandExecute(bool? isShow)
        {
            GetModel().ShowHideMask(isShow == true);
            RaisePropertyChanged(nameof(IsMaskVisible));
        }

        /// <summary>
        /// A mask tool chosen while the panel is open becomes the filter's mask tool.
        /// </summary>
        private void OnNavigateToMaskMode(NavigationToViewEnum maskMode)
        {
            if (!IsCollapsed)
            {
                GetModel().MaskMode = maskMode;
            }
        }
    }
}
