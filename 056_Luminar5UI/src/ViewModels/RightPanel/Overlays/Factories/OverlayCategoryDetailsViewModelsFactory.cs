/*
 * Builds the details view model for an overlay category by switching on its OverlayType. User
 * categories get a view model that also receives the overlays loader. Collection and Pack
 * categories get the by-pack variant, which receives the deserializer. Generic categories get the
 * plain details view model. Every result shares the same OverlayViewModelsFactory, event
 * aggregator and composer storage held by this factory.
 */
using System;
using Common.Infrastructure.ImageProcessing;
using Common.UI.DocumentsSorters;
using Luminar5.Core.Overlays.Loaders;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Notifiers;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Factories
{
    internal class OverlayCategoryDetailsViewModelsFactory
    {
        private readonly OverlayViewModelsFactory _overlayViewModelsFactory;
        private readonly IOverlaysNotifier _notifier;
        private readonly IOverlaysLoader _overlaysLoader;
        private readonly IOverlaysDeserializer _overlaysDeserializer;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;

        public OverlayCategoryDetailsViewModelsFactory(OverlayViewModelsFactory overlayViewModelsFactory,
            IOverlaysNotifier notifier,
            IOverlaysLoader overlaysLoader,
            IOverlaysDeserializer overlaysDeserializer,
            IEventAggregator eventAggregator,
            IImageComposerStorage composerStorage)
        {
            _overlayViewModelsFactory = overlayViewModelsFactory;
            _notifier = notifier;
            _overlaysLoader = overlaysLoader;
            _overlaysDeserializer = overlaysDeserializer;
            _eventAggregator = eventAggregator;
            _composerStorage = composerStorage;
        }

        /// <summary>
        /// Returns a new view model on every call, so two calls for the same category model give
        /// two separate instances.
        /// </summary>
        public BaseOverlayCategoryViewModel CreateOverlayCategoryTab(IOverlayCategoryModel categoryModel)
        {
            // Collection and Pack go to the same builder. Any value outside the four listed cases,
            // for example an integer cast to OverlayType, throws ArgumentOutOfRangeException
            // instead of falling back to a default.
            BaseOverlayCategoryViewModel result = categoryModel.OverlayType switch
            {
                OverlayType.User => CreateUserCategory(categoryModel),
                OverlayType.Generic => CreateDefaultCategory(categoryModel),
                OverlayType.Collection => CreateCustomCategory(categoryModel),
                OverlayType.Pack => CreateCustomCategory(categoryModel),
                _ => throw new ArgumentOutOfRangeException()
            };

            return result;
        }

        /// <summary>
        /// Used for both Collection and Pack, and it is the only builder here that is given the
        /// deserializer.
        /// </summary>
        private BaseOverlayCategoryViewModel CreateCustomCategory(IOverlayCategoryModel categoryModel)
        {
            return new OverlayCategoryDetailsByPackViewModel(categoryModel, _overlayViewModelsFactory, _overlaysDeserializer, _eventAggregator, _composerStorage);
        }

        private BaseOverlayCategoryViewModel CreateDefaultCategory(IOverlayCategoryModel categoryModel)
        {
            return new OverlayCategoryDetailsViewModel(categoryModel, _overlayViewModelsFactory, _eventAggregator, _composerStorage);
        }

        /// <summary>
        /// The only builder here that is given the overlays loader, so it is the only path for User
        /// categories.
        /// </summary>
        private BaseOverlayCategoryViewModel CreateUserCategory(IOverlayCategoryModel categoryModel)
        {
            return new UserOverlayCategoryDetailsViewModel(categoryModel, _overlayViewModelsFactory, _overlaysLoader, _eventAggregator, _composerStorage);
        }
    }
}
