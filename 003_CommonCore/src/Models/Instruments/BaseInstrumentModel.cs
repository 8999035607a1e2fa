using System;
using System.Linq;
using Common.Core.Interfaces.Instruments;
using Common.Core.Models.Instruments.Settings;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;
using Prism.Events;

namespace Common.Core.Models.Instruments
{
    /// <summary>
    /// Base of every tool's model: the tool's kind, its mask brush settings, its description, and
    /// whether the licence and the installed extensions leave it locked.
    /// </summary>
    public abstract class BaseInstrumentModel : IInstrumentModel, IAnalyticsSender, IDisposable
    {
        private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;
        private readonly IDescriptionInfoProvider _descriptionInfoProvider;

        protected BaseInstrumentModel(FilterType filterType, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider)
        {
            FilterType = filterType;
            _filtersAvailabilityProvider = filtersAvailabilityProvider;
            EventAggregator = eventAggregator;
            _descriptionInfoProvider = descriptionInfoProvider;
        }

        public FilterType FilterType { get; }

        public abstract string EditId { get; }

        /// <summary>
        /// The tool is locked while its filter is among those the licence or the installed
        /// extensions leave unavailable.
        /// </summary>
        public bool IsLocked => _filtersAvailabilityProvider?.NotSupportedFilters?.Contains(FilterType) == true;

        public bool IsFilterTypeInLockedTools => IsLocked;

        public IInstrumentBrushSettings BrushSettings => Settings;

        protected IEventAggregator EventAggregator { get; }

        protected virtual InstrumentBrushSettings Settings { get; set; } = new InstrumentBrushSettings();

        public virtual bool IsFilterChanged()
        {
            return false;
        }

        public IDescriptionInfo GetDescriptionInfo(FilterType filterType)
        {
            return _descriptionInfoProvider?.GetDescriptionInfo(filterType);
        }

        public virtual void PrepareModelForEditMask()
        {
        }

        public virtual void NavigateToMask()
        {
        }

        public virtual void NavigateToAdjustments(int previousFilterTabIndex, int filterTabIndex)
        {
        }

        public virtual void NavigateToSunRays()
        {
        }

        public virtual void OnEditUpdated()
        {
        }

        /// <summary>
        /// A tool with no analytics of its own sends nothing.
        /// </summary>
        public virtual void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null)
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
