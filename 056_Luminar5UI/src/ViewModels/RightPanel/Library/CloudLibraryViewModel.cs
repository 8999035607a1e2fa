/*
 * Library view model for the cloud catalog that passes all its dependencies to
 * LibraryViewModelBase. The base call takes the extensions manager last, after the paths provider,
 * which is a different order from this constructor's parameters.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Library.ViewModels;
using Prism.Events;
using Sydalin.DAM.Library.ViewModels;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    public class CloudLibraryViewModel : LibraryViewModelBase
    {
        public CloudLibraryViewModel(MainContainer mainContainer, IDispatcher dispatcher, IEventAggregator eventAggregator,
            IImageComposerStorage imageComposerStorage, IDialogCreator dialogCreator, IDAMSettings settings, ILicenseChecker licenseChecker,
            IApplicationInfo applicationInfo, IExtensionsManager extensionsManager, IWebPagesManager webPagesManager, IOnlineUrls onlineUrls, Common.Infrastructure.ApplicationEnvironment.IPathsProvider pathsProvider) : base(mainContainer,
                dispatcher, eventAggregator, imageComposerStorage, dialogCreator, settings, licenseChecker, applicationInfo, webPagesManager, onlineUrls, pathsProvider, extensionsManager)
        {
        }

        /// <summary>
        /// Both container hooks are empty, so this view model attaches no handlers to the main
        /// container's catalog and has none to remove.
        /// </summary>
        protected override void UnsubscribeContainerEvents()
        {
        }

        protected override void SubscribeContainerEvents()
        {
        }
    }
}
