/*
 * The local masking tab hands its content to a LocalMaskingFiltersGroupViewModel, which is built
 * from the injected factories and filter types. Layer changes are forwarded to the group. The
 * group's highlight state and HighlightChanged event are exposed as the tab's own.
 */
using Common.Core.Enums;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Luminar.Core.Containers;
using Luminar.Filters.Interfaces;
using Luminar.RightPanel.ViewModels.TabsContent;
using System.Collections.Generic;

namespace Luminar.RightPanel.ViewModels.Tabs
{
    public class LocalMaskingTabViewModel : BaseEditTabViewModel
    {
        public LocalMaskingFiltersGroupViewModel LocalMasking { get; }
        
        /// <summary>
        /// Read from the group on every access, so the value is never stale between
        /// HighlightChanged notifications.
        /// </summary>
        public override bool IsHighlighted => LocalMasking.IsHighlighted;

        public LocalMaskingTabViewModel(LuminarContainer container,
                                        IFiltersDTOFactory filtersDTOFactory,
                                        IFiltersFactory filtersFactory,
                                        ICollapser collapser,
                                        IFilterIconsColorProvider filterIconsColorProvider,
                                        List<FilterType> filterTypes, string name) : base(name, ButtonType.LocalMasking)
        {
            LocalMasking = new LocalMaskingFiltersGroupViewModel(container, filtersDTOFactory, filtersFactory, filterIconsColorProvider, filterTypes, name);
            // Relays the group's highlight changes through the base tab's OnHighlightChanged
            // handler.
            LocalMasking.HighlightChanged += OnHighlightChanged;
        }

        public override void SetCurrentLayer(ILayer layer)
        {
            LocalMasking.SetCurrentLayer(layer);
        }
    }
}
