/*
 * Wires this edition's main content model and its panel, toolbar, search, licensing, onboarding
 * and assistant services into the shared main-content base class. Every dependency is passed
 * through unchanged, in the base's order. The only state kept here is the event aggregator, used
 * to ask for the dynamic banner; showing the banner is left to whoever subscribes to
 * ShowDynamicBanner. Constructing the view model shows no banner by itself; a caller has to invoke
 * TryToShowDynamicBanner.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Settings;
using Luminar.UI.ViewModels.BottomPanel;
using Luminar.UI.ViewModels.MainContent;
using Luminar.UI.ViewModels.Plugin.Extensions;
using Luminar5.UI.Models;
using Prism.Events;

namespace Luminar5.UI.ViewModels
{
    /// <summary>
    /// The main window's content in this version: the base's panels and dialogs over this
    /// version's main content model, and the dynamic banner shown after start-up.
    /// </summary>
    public class MainContentViewModel : BaseMainContentViewModel
    {
        /// <summary>
        /// The same aggregator instance given to the base, kept here because this class publishes
        /// on it directly.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Every argument goes straight to the base constructor in the same order. If the base
        /// constructor gains, loses or reorders a parameter, both this list and the call below must
        /// change with it.
        /// </summary>
        public MainContentViewModel(L5MainContentModel model, INavigationModel navigationModel,
            ITopToolbarViewModel topToolbarViewModel, ImageSettingsViewModel imageSettingsViewModel,
            AdjustmentsProgressViewModel adjustmentsProgressViewModel,
            ProcessingStatusViewModel processingStatusViewModel,
            IRightPanelNavigationModel rightPanelNavigationModel,
            ILayersPanelNavigationModel layersPanelNavigationModel,
            ISearchManager searchManager,
            ISmartSearchModel smartSearch, ITutorialService tutorialService, IPluginHelper pluginHelper,
            IWindowHelper windowHelper, IEventAggregator eventAggregator, EvderiaAPIHelper evderiaAPIHelper,
            IInstallerSettings installerSettings,
            IImageComposerStorage imageComposerCreator,
            PluginExtensionViewModel pluginExtensionViewModel,
            IExtensionsManager extensionsManager,
            ILicenseChecker licenseChecker,
            MainContainer mainContainer,
            IApplicationInfo applicationInfo,
            IVersionOnboardingExecutor versionOnboardingExecutor, IInstrumentCollapser instrumentCollapser, IDAMStateSettings stateSettings, IAiAssistantViewModel assistantViewModel)
            : base(model, navigationModel, topToolbarViewModel, imageSettingsViewModel, adjustmentsProgressViewModel,
                processingStatusViewModel, rightPanelNavigationModel, layersPanelNavigationModel, searchManager, smartSearch,
                tutorialService, pluginHelper, windowHelper, eventAggregator, evderiaAPIHelper, installerSettings,
                imageComposerCreator, pluginExtensionViewModel, extensionsManager, licenseChecker, mainContainer,
                applicationInfo, versionOnboardingExecutor, instrumentCollapser, stateSettings, assistantViewModel)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Asks the library's dynamic banner to fetch and show the banner for this launch.
        /// </summary>
        public void TryToShowDynamicBanner()
        {
            // Sends the launch count from the DAM settings, read at the moment of the call, as the
            // event payload. Publishing with no subscriber does nothing.
            _eventAggregator.GetEvent<ShowDynamicBanner>().Publish(SettingsProvider.DAMSettings.LaunchNumber);
        }
    }
}
