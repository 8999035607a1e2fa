/*
 * Runs the portfolio sync service over a manager and API client built on the offline album, image
 * and user services, with the connection, licence and extension checks mocked. The power listener
 * is created without running its constructor, so no system power subscription is made. One test
 * runs a single cycle directly. The other blocks a cycle inside the licence check so that it can
 * stop and restart the service while that cycle is still running.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Native.Helpers;
using Common.Web.Cloud.Services;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Services;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class PortfolioSyncTests
    {
        [Fact]
        public async Task ASyncCycleOverTheOfflineService_KeepsTheAlbums_AndTheNextCycleCanRun()
        {
            var manager = new PortfolioManager(new PortfolioApiClient(new PortfolioAlbumService(), new PortfolioImageService(), new PortfolioUserService()));
            var changed = false;
            // Set only if the cycle reports an album change; it must stay false.
            manager.AlbumsChanged += _ => changed = true;
            // The power listener listens to the system's power events, which only Windows has.
            var power = (DevicePowerNotificationListener)RuntimeHelpers.GetUninitializedObject(typeof(DevicePowerNotificationListener));
            var service = new PortfolioSyncService(manager, Mock.Of<IInternetConnectionMonitor>(x => x.IsConnected),
                Mock.Of<ILicenseChecker>(), Mock.Of<IExtensionsManager>(x => x.IsWebSpacesAvailable), power);

            // A cycle that finds no albums leaves the list empty and raises no change; it also
            // releases its sync slot, so TryEnterSync succeeds afterwards.
            await service.ProcessSyncCycleAsync(CancellationToken.None);

            Assert.Empty(manager.Albums);
            Assert.False(changed);
            Assert.True(service.TryEnterSync());
        }

        [Fact]
        public void AWakeWhileTheStoppedCycleStillEnds_StartsSyncingAgain()
        {
            var entered = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var license = new Mock<ILicenseChecker>();
            // The licence check signals that the cycle has started and then blocks until released,
            // which holds the cycle open across the stop and start.
            license.Setup(x => x.GetIsEcosystemAvailable()).Returns(() => { entered.Set(); release.Wait(); return false; });
            var connection = new Mock<IInternetConnectionMonitor>();
            connection.Setup(x => x.IsConnected).Returns(true);
            var power = (DevicePowerNotificationListener)RuntimeHelpers.GetUninitializedObject(typeof(DevicePowerNotificationListener));
            var service = new PortfolioSyncService(new PortfolioManager(new PortfolioApiClient(new PortfolioAlbumService(), new PortfolioImageService(), new PortfolioUserService())),
                connection.Object, license.Object, Mock.Of<IExtensionsManager>(), power);
            service.StartSyncing();
            // The ten-second bound makes a cycle that never starts fail the test instead of
            // hanging it.
            Assert.True(entered.Wait(TimeSpan.FromSeconds(10)));

            // Stop and start both happen while the first cycle is still blocked; it is released
            // only after the restart.
            service.StopSyncing();
            service.StartSyncing();
            release.Set();

            Assert.True(service.IsServiceStarted);
            // Each StartSyncing subscribes to ConnectionStatusChanged, so two starts give two
            // subscriptions.
            connection.VerifyAdd(x => x.ConnectionStatusChanged += It.IsAny<Action<bool>>(), Times.Exactly(2));
            // The restarted service is still running, so it is disposed here.
            service.Dispose();
        }
    }
}
