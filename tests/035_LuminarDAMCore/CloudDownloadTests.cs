/*
 * Drives CloudDownloadManager through download runs while its CloudApiClient has no cloud to
 * reach, so every download fails. The test checks counts, events and the end of each run.
 * ShowImportProgress sets how many images the run expects. Each download or skip uses up one of
 * them, and after the last one the run stops importing and raises DownloadFinished once. A paused
 * download waits until StopDownload ends the run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces;
using Common.Web.Cloud.Services;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// A run of cloud images downloaded into the catalogue, with the cloud service offline.
    /// </summary>
    public class CloudDownloadTests
    {
        private static CloudDownloadManager CreateManager() => new CloudDownloadManager(null,
            new CloudApiClient(Mock.Of<IApplicationInfo>(), new AlbumService(), new ImageService(), new StateService(),
                new ThumbnailService(), new LastUpdatesService(), new ResourceService(), new ClearDataService()), null);

        [Fact]
        public async Task ARunWithTheCloudOffline_CountsEachImageNotImported_AndFinishesAfterTheLast()
        {
            var manager = CreateManager();
            var finished = 0;
            var progress = new List<(int Done, int Total)>();
            manager.DownloadFinished += () => finished++;
            manager.DownloadProgressChanged += (done, total) => progress.Add((done, total));
            var image = Mock.Of<IDAMImageModel>(x => x.CloudId == "cloud-1");

            // For a run of 3: a.jpg fails (1 not imported, progress 1 of 3), the skip makes
            // progress 2 of 3 without counting as not imported, and b.jpg fails (2 not imported, 3
            // of 3). The run then ends with one DownloadFinished and nothing imported.
            manager.ShowImportProgress(3);
            await manager.DownloadOriginalCloudImageAsync(image, "a.jpg");
            manager.SkipImage();
            Assert.True(manager.IsImporting);
            Assert.Equal(0, finished);
            await manager.DownloadOriginalCloudImageAsync(image, "b.jpg");

            Assert.False(manager.IsImporting);
            Assert.Equal(1, finished);
            Assert.Equal(0, manager.ImportedCount);
            Assert.Equal(2, manager.NotImportedCount);
            Assert.Equal((3, 3), progress.Last());
            // Once the run has ended, stopping it through the dialog call is expected to return
            // true.
            Assert.True(manager.TryStopCloudImportWithDialog("title", "message", "stop"));
        }

        [Fact]
        public async Task APausedDownload_WaitsUntilTheRunIsStopped_AndCountsNothing()
        {
            var manager = CreateManager();
            var finished = 0;
            manager.DownloadFinished += () => finished++;
            manager.ShowImportProgress(1);
            // The run is paused before the download starts, so the download has to wait.
            manager.PauseDownload();

            var download = manager.DownloadOriginalCloudImageAsync(Mock.Of<IDAMImageModel>(x => x.CloudId == "cloud-1"), "a.jpg");
            // Gives the download 100 ms to finish on its own. Because it is still pending
            // afterwards, the pause is holding it.
            await Task.Delay(100);
            Assert.False(download.IsCompleted);
            // Stopping releases the waiting download. The run ends with one DownloadFinished and
            // counts nothing as not imported.
            manager.StopDownload();
            await download;

            Assert.False(manager.IsImporting);
            Assert.Equal(1, finished);
            Assert.Equal(0, manager.NotImportedCount);
        }
    }
}
