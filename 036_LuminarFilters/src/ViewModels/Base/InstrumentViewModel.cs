/*
 * Gives simple filter panels fixed answers for the abstract flags, one change flag behind three
 * properties, and names derived from the filter type. When expansion finishes, it navigates to the
 * module given by Mode and reports the selection. When collapse finishes, it returns to Develop
 * only if that module is still current. Analytics go to the injected sender, including tab
 * switches.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Luminar.Filters.Interfaces;
using Common.Enums.Analytics;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Converters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;

using static Common.Infrastructure.Logics.Special.AnalyticsEventsEnum;
using static Common.Infrastructure.Enums.NavigationToViewEnum;
using static Common.Web.Helpers.Analytics;
using static Common.Localizer.Helpers.TranslatorExtension;
using Common.Core.Interfaces.Instruments;
using Common.Web.Interfaces;

namespace Luminar.Filters.ViewModels.Base
{
    public abstract class InstrumentViewModel : BaseBrushViewModel
    {
        /// <summary>
        /// Instrument's Mode
        /// </summary>
        public NavigationToViewEnum Mode { get; }

        /// <summary>
        /// Displayed filter name
        /// </summary>
        public override string Name { get; }

        /// <summary>
        /// Original filter name
        /// </summary>
        public virtual string NameOriginal { get; }

        public override bool IsAccessible => true;

        /// <summary>
        /// If filter is applicable to selected image
        /// </summary>
        public override bool IsFilterApplicable => false;

        /// <summary>
        /// If filter is Changed
        /// </summary>
        public override bool IsFilterChanged => _isChanged;
        /// <summary>
        /// If Filter Efftects are Changed
        /// </summary>
        public override bool IsFilterEfftectsChanged => _isChanged;

        /// <summary>
        /// If Masking is visible
        /// </summary>
        public override bool IsMaskingVisible => false;

        /// <summary>
        /// If menu is visible
        /// </summary>
        public override bool IsMenuVisible => false;

        /// <summary>
        /// If Lens Icon is visible
        /// </summary>
        public virtual bool IsLensIconVisible => true;

        /// <summary>
        /// If Remove Edit is visible
        /// </summary>
        public override bool IsRemoveEditVisible => !_isChanged;

        /// <summary>
        /// Backed by a field seeded from the constructor's isEnabled argument, which defaults to
        /// true.
        /// </summary>
        public override bool IsFilterEnabled
        {
            get => _isFilterEnabled;
            set => SetProperty(ref _isFilterEnabled, value);
        }

        /// <summary>
        /// Filter items
        /// </summary>
        public override ObservableCollection<IFilterItem> Items { get; } = new ObservableCollection<IFilterItem>();

        /// <summary>
        /// Set only through SetChanged, so that the three properties reading it raise change
        /// notifications together.
        /// </summary>
        private bool _isChanged;
        private bool _isFilterEnabled;
        private readonly IAnalyticsSender _analyticsSender;

        protected InstrumentViewModel(NavigationToViewEnum mode, IInstrumentCollapser collapser, IInstrumentModel model, IAnalyticsSender analyticsSender, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo, bool isEnabled = true)
            : base(collapser, model, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            _isFilterEnabled = isEnabled;

            // The untranslated name is kept as the analytics payload, while the translated one is
            // displayed. FilterType reads the model stored by the base constructor, so it is
            // already set here.
            NameOriginal = FilterTypeToInstrumentNameConverter.GetInstrumentNameOriginal(this.FilterType);
            Name = Translate(NameOriginal);
            _analyticsSender = analyticsSender;

            Mode = mode;
        }

        /// <summary>
        /// Goes through the base overload, which casts the model to IAnalyticsSender rather than
        /// using the injected sender; a model lacking that interface makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent)
        {
            this.SendAnalyticsEvent(analyticsEvent, NameOriginal);
        }

        #region Overrides

        /// <summary>
        /// The navigation task is not awaited, so analytics are sent before navigation completes.
        /// </summary>
        protected override void ExpandFinished()
        {
            NavigationManager.Instance.NavigateToModuleAsync(this.Mode);
            SendFilterSelectedAnalytics();
        }

        protected override async Task FinishCollapseAsync()
        {
            // Navigation happens only if this instrument's module is still current, so a module
            // the user has since opened is left alone.
            if (NavigationManager.Instance.IsCurrentModule(this.Mode))
            {
                await NavigationManager.Instance.NavigateToModuleAsync(Develop).FreeContext();
            }
        }

        #endregion

        protected void SetChanged(bool isChanged)
        {
            this._isChanged = isChanged;
            RaisePropertyChanged(nameof(this.IsFilterChanged));
            RaisePropertyChanged(nameof(this.IsFilterEfftectsChanged));
            RaisePropertyChanged(nameof(this.IsRemoveEditVisible));
        }

        protected void SendFilterSelectedAnalytics()
        {
            // With no injected sender, nothing is sent.
            _analyticsSender?.SendAnalyticsEvent(AnalyticsEventsEnum.Filters, NameOriginal);
        }

        protected override void CurrentTabChangedExecute()
        {
            // Tab 1 maps to AdjustmentsTab and every other index maps to EffectsTab. For example,
            // switching to mask tab 2 sends Masking with the EffectsTab description.
            var label = this.CurrentTabIndex == 1 ? AnalyticsEventLabel.AdjustmentsTab : AnalyticsEventLabel.EffectsTab;

            _analyticsSender?.SendAnalyticsEvent(AnalyticsEventsEnum.Masking, label.GetDescription());
        }
    }
}
