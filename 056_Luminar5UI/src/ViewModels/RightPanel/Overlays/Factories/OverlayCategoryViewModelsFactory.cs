/*
 * Creates the list-level view model for an overlay category from its OverlayType. User categories
 * become UserOverlayCategoryViewModel, which also takes the overlays loader. Collection, Pack and
 * Generic all become OverlayCategoryViewModel. Both kinds receive the tab factory and the
 * navigator, along with the shared overlay view model factory, event aggregator and composer
 * storage.
 */
using System;
using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Overlays.Loaders;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Tabs;
using Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays;
using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Factories
{
    public class OverlayCategoryViewModelsFactory
    {
        private readonly OverlayViewModelsFactory _overlayViewModelsFactory;
        private readonly ILayersTabNavigator _overlaysNavigator;
        private readonly IOverlaysLoader _overlaysLoader;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;
        private readonly OverlayTabsFactory _overlayTabsFactory;

        /// <summary>
        /// The constructor must be internal because OverlayTabsFactory is an internal type. Code
        /// outside the assembly can call CreateOverlayCategoryViewModel on an instance but cannot
        /// build one.
        /// </summary>
        internal OverlayCategoryViewModelsFactory(OverlayViewModelsFactory overlayViewModelsFactory,
            ILayersTabNavigator overlaysNavigator,
            OverlayTabsFactory overlayTabsFactory,
            IOverlaysLoader overlaysLoader,
            IEventAggregator eventAggregator,
            IImageComposerStorage composerStorage)
        {
            _overlayViewModelsFactory = overlayViewModelsFactory;
            _overlaysNavigator = overlaysNavigator;
            _overlayTabsFactory = overlayTabsFactory;
            _overlaysLoader = overlaysLoader;
            _eventAggregator = eventAggregator;
            _composerStorage = composerStorage;
        }

        public BaseOverlayCategoryViewModel CreateOverlayCategoryViewModel(IOverlayCategoryModel overlayModel)
        {
            // Unlike the details factory, Generic shares the path used by Collection and Pack
            // here. Only User gets its own type, and values outside the four cases throw
            // ArgumentOutOfRangeException.
            BaseOverlayCategoryViewModel result = overlayModel.OverlayType switch
            {
                OverlayType.Collection => CreateOverlayCategory(overlayModel),
                OverlayType.Pack => CreateOverlayCategory(overlayModel),
                OverlayType.User => CreateUserOverlayCategory(overlayModel),
                OverlayType.Generic => CreateOverlayCategory(overlayModel),
                _ => throw new ArgumentOutOfRangeException(),
            };

            return result;
        }

        private BaseOverlayCategoryViewModel CreateUserOverlayCategory(IOverlayCategoryModel overlayModel)
        {
            return new UserOverlayCategoryViewModel(overlayModel, _overlayTabsFactory, _overlaysNavigator, _overlayViewModelsFactory, _overlaysLoader, _eventAggregator, _composerStorage);
        }

        /// <summary>
        /// Declared to return the concrete OverlayCategoryViewModel, which the switch widens to
        /// BaseOverlayCategoryViewModel.
        /// </summary>
        private OverlayCategoryViewModel CreateOverlayCategory(IOverlayCategoryModel overlayModel)
        {
            return new OverlayCategoryViewModel(overlayModel, _overlayTabsFactory, _overlaysNavigator, _overlayViewModelsFactory, _eventAggregator, _composerStorage);
        }
    }
}
