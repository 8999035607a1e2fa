/*
 * Defines the contract for building the right panel's tab buttons and a base class that holds the
 * services a concrete factory needs. Subclasses receive every service through the protected
 * constructor and keep them in read-only properties. They implement CrateTabButtons to assemble
 * the buttons, and can call CreateTabViewModel to build one filters tab for a given group from
 * some of those services.
 */
using System;
using System.Collections.Generic;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Loggers;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar.Filters.Interfaces;
using Luminar.RightPanel.Tabs.Buttons;
using Luminar.RightPanel.ViewModels.Tabs;
using Luminar.RightPanel.ViewModels.TabButtons;
using Prism.Events;

namespace Luminar.RightPanel.Factories
{
    public interface IFiltersTabsFactory
    {
        /// <summary>
        /// Returns the buttons the panel shows; each button is typed to the edit-tab content it
        /// opens.
        /// </summary>
        List<ITabButton<IEditTabViewModel>> CrateTabButtons();
    }

    public abstract class BaseFiltersTabsFactory : IFiltersTabsFactory
    {
        public abstract List<ITabButton<IEditTabViewModel>> CrateTabButtons();

        protected DAMContainer Container { get; }
        protected IFiltersDTOFactory FiltersDTOFactory { get; }
        protected IEffectsFactory EffectsFactory { get; }
        protected IFiltersFactory FiltersFactory { get; }
        protected IFiltersIdentifiersProvider IdentifiersProvider { get; }
        protected IViewModelsLocator ViewModelsLocator { get; }
        protected IEventAggregator EventAggregator { get; }
        protected ICollapser Collapser { get; }
        protected IFilterIconsColorProvider FilterIconsColorProvider { get; }

        protected BaseFiltersTabsFactory(DAMContainer container, IFiltersDTOFactory filtersDTOFactory,
            IEffectsFactory effectsFactory, IFiltersFactory filtersFactory, IFiltersIdentifiersProvider identifiersProvider,
            IViewModelsLocator viewModelsLocator, IEventAggregator eventAggregator, ICollapser collapser, IFilterIconsColorProvider filterIconsColorProvider)
        {
            Container = container;
            FiltersDTOFactory = filtersDTOFactory;
            IdentifiersProvider = identifiersProvider;
            ViewModelsLocator = viewModelsLocator;
            EffectsFactory = effectsFactory;
            FiltersFactory = filtersFactory;
            EventAggregator = eventAggregator;
            Collapser = collapser;
            FilterIconsColorProvider = filterIconsColorProvider;
        }

        /// <summary>
        /// Builds a new filters tab view model for one group from the container, the DTO, filter
        /// and effect factories, the collapser and the icon colour provider. If construction fails,
        /// the exception is logged as a warning and rethrown with its stack intact, so callers
        /// still see the failure.
        /// </summary>
        protected FiltersTabViewModel CreateTabViewModel(FilterGroupType groupType)
        {
            try
            {
                return new FiltersTabViewModel(Container, FiltersDTOFactory, FiltersFactory, EffectsFactory, groupType, Collapser, FilterIconsColorProvider);
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
                throw;
            }
        }
    }
}
