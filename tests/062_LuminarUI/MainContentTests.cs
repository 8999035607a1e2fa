/*
 * Builds the main content view-model the way the program joins it, from mocks and nulls, and
 * checks that after Init its strip is the gallery view-model the locator returns. The navigation
 * factory, the navigation model and the content view-model share one event aggregator, so an event
 * published by one reaches the others. The global container must hold both command mediator
 * containers before the models are built, and it is set back to null after the assertion.
 */
using System.ComponentModel;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.Core.Logics;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Luminar5.UI.Models;
using Luminar5.UI.Models.Factories;
using Luminar5.UI.ViewModels;
using Moq;
using Prism.Events;
using Unity;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The main content as the program joins it: its navigation model over the navigation factory
    /// and view-models locator.
    /// </summary>
    public class MainContentTests
    {
        [Fact]
        public void AfterInit_TheGalleryIsTheStrip()
        {
            // Its own aggregator: the navigation model keeps its subscriptions alive.
            var events = new EventAggregator();
            // Set before any model is constructed, so anything the models resolve from the global
            // container during construction or Init finds both mediator containers.
            IOContainer.Instance = new UnityContainer()
                .RegisterInstance<ICommonCommandMediatorContainer>(new LuminarCommandMediatorContainer(null))
                .RegisterInstance<IDAMCommandMediatorContainer>(new DAMCommandMediatorContainer());
            var gallery = Mock.Of<INotifyPropertyChanged>();
            // The locator mock always answers with this one instance, so Assert.Same below proves
            // the strip got exactly it.
            var locator = Mock.Of<IViewModelsLocator>(x => x.GetGalleryViewModel() == gallery);
            // One MainContainer is passed to the navigation model, the main content model and the
            // view-model, so all three read the same state.
            var main = new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>());
            var navigation = new L5NavigationModel(new L5NavigationFactory(locator, events, null, null, null, null), events, null, main,
                Mock.Of<IDAMPanelsVisibilityManager>(), Mock.Of<ILicenseChecker>(), new EvderiaAPIHelper());
            var model = new L5MainContentModel(main, null, null, Mock.Of<IPluginHelper>(), null, null, null, null, null, null, null, null);
            var content = new MainContentViewModel(model, navigation, null, null, null, null, Mock.Of<IRightPanelNavigationModel>(), Mock.Of<ILayersPanelNavigationModel>(), null, null,
                null, Mock.Of<IPluginHelper>(), Mock.Of<IWindowHelper>(), events, new EvderiaAPIHelper(), null, null, null, null, null, main,
                Mock.Of<IApplicationInfo>(), null, null, Mock.Of<IDAMStateSettings>(), null);

            // The returned task is discarded, so the assertion relies on the strip being set
            // before Init returns.
            _ = content.Init();
            Assert.Same(gallery, content.StripeViewModel);
            IOContainer.Instance = null;
        }
    }
}
