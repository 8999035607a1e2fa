using Common.Core.Interfaces;
using Common.Core.Models.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Prism.Events;
using System.Threading.Tasks;

namespace Luminar5.UI.Models.RightPanel
{
    /// <summary>
    /// Model for the presets panel. It has no edit id, and navigation to masks or adjustments does
    /// nothing.
    /// </summary>
    public class PresetModel : BaseInstrumentModel, INavigateAwareAsync
    {
        /// <summary>
        /// An empty EditId means presets have no edit identity.
        /// </summary>
        public override string EditId => string.Empty;

        public PresetModel(IFiltersAvailabilityProvider filtersAvailabilityProvider, 
            IEventAggregator eventAggregator, 
            IDescriptionInfoProvider descriptionInfoProvider) : base(FilterType.Preset, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider)
        {
        }

        /// <summary>
        /// Navigation hooks finish at once because presets have no state to load or save.
        /// </summary>
        public Task OnNavigateToAsync()
        {
            return Task.CompletedTask;
        }

        void INavigateAwareAsync.OnNavigateTo(IImageDocument document) => OnNavigateToAsync();

        public Task OnNavigateFromAsync()
        {
            return Task.CompletedTask;
        }

        public override void NavigateToMask()
        {
        }

        public override void NavigateToAdjustments(int previousFilterTabIndex, int filterTabIndex)
        {
        }
    }
}
