/*
 * Base for stroke-drawing instrument models that keeps the brush settings and edits manager in
 * use: StartExpand supplies the edits manager, leaving the tool clears it, and subclasses read
 * both.
 */
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Models.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.Filters.Edits;
using MiplWrapper;
using Prism.Events;

namespace Luminar5.UI.Models.Modes.Base
{
    public abstract class BaseStrokesModel : BaseInstrumentModel, INavigateAwareAsync
    {
        protected BrushSettingWrapper CurrentBrushSettings { get; private set; }

        protected bool IsApplied { get; set; }

        protected IEditsManager CurrentEditsManager { get; private set; }

        protected BaseStrokesModel(FilterType filterType, IFiltersAvailabilityProvider filtersAvailabilityProvider, IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider) : base(filterType, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider)
        {
        }

        public virtual Task OnNavigateToAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnNavigateFromAsync()
        {
            // Once this is cleared, subclass calls made through ?. on the edits manager do nothing
            // after the tool is left, until StartExpand is called again.
            CurrentEditsManager = null;
            return Task.CompletedTask;
        }

        public virtual void StartExpand(IEditsManager editsManager)
        {
            CurrentEditsManager = editsManager;
        }

        /// <summary>
        /// Stores the setting as given; L5CloneStampModel overrides it to substitute defaults for
        /// null.
        /// </summary>
        public virtual void SetBrushSettings(BrushSettingWrapper brushSetting)
        {
            CurrentBrushSettings = brushSetting;
        }
    }
}
