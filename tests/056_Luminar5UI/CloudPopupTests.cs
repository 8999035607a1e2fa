/*
 * Checks the cloud popup's view model: its Mobile button and its storage warning. The first test
 * builds the popup over a real catalogue fixture and checks that the button selects a phone node
 * in the local tree. The second needs no catalogue: it raises a storage-size event from a mocked
 * notifier and reads the warning flag.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Web.Cloud.Interfaces;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Nodes;
using Luminar5.UI.ViewModels.TopToolBar;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The cloud popup's Mobile button over a local catalogue made in the test.
    /// </summary>
    public class CloudPopupTests : System.IDisposable
    {
        /// <summary>
        /// A unique temp folder for the catalogue, removed with everything under it by Dispose.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("cloud-popup-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task TheMobileButton_ShowsThePhoneNodeOfTheLocalTree()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var popup = new CloudImportViewModel(catalogue.Main, Mock.Of<IInternetConnectionMonitor>(), Mock.Of<ICloudDownloadManager>(), Mock.Of<IRightPanelStateReporter>(),
                new EventAggregator(), new GalleryManager(), Mock.Of<INavigationManager>(), Mock.Of<ICloudSizeNotifier>());

            // The command runs synchronously here, since the node manager is read right after it
            // with nothing awaited.
            popup.ShowLuminarMobileCommand.Execute(null);

            var phone = Assert.IsType<LuminarMobileNodeModel>(catalogue.Nodes.CurrentNode);
            // The phone node must be a child of the favourites root, not only the current node.
            Assert.Contains(phone, catalogue.Nodes.RootFavorites.Children);
            catalogue.Dispose();
        }

        /// <summary>
        /// The storage warning is hidden until the cloud reports use past 90% of the plan.
        /// </summary>
        [Fact]
        public void TheStorageWarning_StaysHiddenAtStart_AndShowsPastNinetyPercent()
        {
            var sizes = new Mock<ICloudSizeNotifier>();
            var popup = new CloudImportViewModel(new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>()), Mock.Of<IInternetConnectionMonitor>(),
                Mock.Of<ICloudDownloadManager>(), Mock.Of<IRightPanelStateReporter>(), new EventAggregator(), new GalleryManager(), Mock.Of<INavigationManager>(), sizes.Object);
            // No size has been reported yet, so the warning starts hidden.
            Assert.False(popup.IsCloudThresholdWarningVisible);

            // 185 of 200 is 92.5%, past the 90% limit, so the warning shows.
            sizes.Raise(x => x.StorageSizeUpdateReceived += null, 200.0, 185.0);
            Assert.True(popup.IsCloudThresholdWarningVisible);
        }
    }
}
