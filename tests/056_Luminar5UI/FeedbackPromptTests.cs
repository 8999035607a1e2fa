/*
 * Checks the main content's feedback prompt from a feature's ShowFeedback event to the user's
 * rating. The test builds MainContentViewModel over a MainContainer and an L5MainContentModel with
 * mocks and nulls, awaits Init, then drives it only through EventAggregator events and
 * LikeCommand. The prompt is held back until the next module navigation, and a rating clears it so
 * later navigations do not show it again.
 */
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Infrastructure.Logics;
using Common.Settings;
using Common.Web.Helpers;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar5.UI.Models;
using Luminar5.UI.ViewModels;
using Moq;
using Prism.Events;
using Unity;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The main content's prompt to rate a feature's result, from the feature's event to a rating.
    /// </summary>
    public class FeedbackPromptTests
    {
        [Fact]
        public async Task AFeaturesFeedback_IsPromptedAtTheNextModule_AndARatingEndsIt()
        {
            // IOContainer.Instance is a process-wide static, so it is set before the view models
            // are built and stays set after the test.
            IOContainer.Instance = new UnityContainer().RegisterInstance<IDAMCommandMediatorContainer>(new DAMCommandMediatorContainer());
            var events = new EventAggregator();
            var main = new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>());
            var model = new L5MainContentModel(main, null, null, Mock.Of<IPluginHelper>(), null, null, null, null, null, null, Mock.Of<ILicenseChecker>(), null);
            var content = new MainContentViewModel(model, Mock.Of<INavigationModel>(), null, null, null, null, Mock.Of<IRightPanelNavigationModel>(),
                Mock.Of<ILayersPanelNavigationModel>(), null, null, Mock.Of<ITutorialService>(), Mock.Of<IPluginHelper>(), Mock.Of<IWindowHelper>(), events,
                new EvderiaAPIHelper(), null, Mock.Of<IImageComposerStorage>(), null, null, Mock.Of<ILicenseChecker>(), main, Mock.Of<IApplicationInfo>(),
                null, null, Mock.Of<IDAMStateSettings>(), Mock.Of<IAiAssistantViewModel>());
            // Awaited before any event is published, so whatever Init sets up is in place when the
            // events arrive.
            await content.Init();

            // The event carries the feature name and an image file name as a tuple.
            events.GetEvent<ShowFeedback>().Publish(("Photo Restoration", "a.png"));
            events.GetEvent<NavigationToModuleEvent>().Publish(NavigationToViewEnum.Develop);
            // The prompt appears only after the navigation to Develop, not at the ShowFeedback
            // event.
            Assert.True(content.IsShowFeedback);

            content.LikeCommand.Execute();
            Assert.False(content.IsShowFeedback);
            // Navigating again after a rating must not bring the prompt back.
            events.GetEvent<NavigationToModuleEvent>().Publish(NavigationToViewEnum.SingleImageEdit);
            Assert.False(content.IsShowFeedback);
        }
    }
}
