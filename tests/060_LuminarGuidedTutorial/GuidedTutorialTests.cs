/*
 * Checks the guided tutorials against real files in a new temporary folder. Progress written
 * through one state-settings object must be read back by a new one on the same file. The launcher
 * must find tutorials by id in the user's tutorials folder, and the shipped tutorial must load
 * from the program's data folder and open from its card. The photo download must land where the
 * model points, or fail without leaving a file. The download tests share a local HTTP server and a
 * URL set that points the tutorial CDN address at it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Consts;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.Models.Enums;
using Luminar.GuidedTutorial.Services;
using Luminar.GuidedTutorial.ViewModels;
using Luminar5.Core.Providers;
using Moq;
using Tests.CommonUpdate;
using Xunit;

namespace Tests.LuminarGuidedTutorial
{
    /// <summary>
    /// The tutorials' progress kept in the state settings, and their photos downloaded from a
    /// server on this machine into the tutorial's folder.
    /// </summary>
    public class GuidedTutorialTests : IDisposable
    {
        /// <summary>
        /// A new unique folder for each test instance, since xUnit builds the class afresh for
        /// every test; the state file, the installed tutorials and the downloaded photos all live
        /// under it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "tutorials-" + Guid.NewGuid().ToString("N"));

        public GuidedTutorialTests() => Directory.CreateDirectory(_root);

        /// <summary>
        /// Deletes recursively, so everything a test wrote is removed, including folders the
        /// downloader made.
        /// </summary>
        public void Dispose() => Directory.Delete(_root, true);

        private DAMStateSettings StateSettings()
        {
            // Every call builds a new settings object over the same state.xml, so a second call
            // sees only what the first one put on disk.
            var paths = new Mock<IDAMPathsProvider>();
            paths.Setup(x => x.GetStateSettingsFilePath()).Returns(Path.Combine(_root, "state.xml"));
            return new DAMStateSettings(paths.Object);
        }

        [Fact]
        public void StateService_KeepsACompletedTutorial_AndReadsItBack()
        {
            // Nothing else holds this settings object, so the completed state has to reach the
            // file for the reload below to see it.
            new GuidedTutorialStateService(StateSettings()).SetState("portrait-basics", TutorialStateEnum.Completed);

            var reloaded = StateSettings();
            Assert.True(reloaded.Load());
            var service = new GuidedTutorialStateService(reloaded);
            Assert.Equal(TutorialStateEnum.Completed, service.GetState("portrait-basics"));
            // An id that was never set and a null id both fall back to NotStarted instead of
            // failing.
            Assert.Equal(TutorialStateEnum.NotStarted, service.GetState("other"));
            Assert.Equal(TutorialStateEnum.NotStarted, service.GetState(null));
        }

        [Fact]
        public async Task Launcher_FindsATutorialByItsId_RescanningForOneInstalledLater()
        {
            // Writes a folder whose tutorial.json holds only the id, which is enough for the
            // loader to list it.
            void Install(string folder, string id)
            {
                Directory.CreateDirectory(Path.Combine(_root, folder));
                File.WriteAllText(Path.Combine(_root, folder, "tutorial.json"), "{\"tutorial_id\": \"" + id + "\"}");
            }

            var paths = new Mock<IPathsProvider>();
            paths.Setup(x => x.GetUserGuidedTutorialsFolderPath()).Returns(_root);
            // Only the paths provider and the loader are given; the rest stay null, so resolving
            // an id and refusing a missing one must not touch them.
            var launcher = new GuidedTutorialLauncher(paths.Object, null, new GuidedTutorialLoader(), null, null, null,
                null, null, null, null, null, null, null);
            Install("intro", "Get_Started");

            // The lookup for get_started must match the id Get_Started, so the match ignores case,
            // and the result points at the folder that holds the file.
            Assert.Equal(Path.Combine(_root, "intro"), (await launcher.ResolveAsync("get_started")).DirectoryPath);
            // This one is installed after the first lookup, so finding it shows that the launcher
            // scans the folder again instead of keeping its first listing.
            Install("portrait", "portrait-basics");
            Assert.Equal("portrait-basics", (await launcher.ResolveAsync("portrait-basics")).TutorialId);
            // An id with no folder gives false, not an exception.
            Assert.False(await launcher.OpenAsync("missing"));
        }

        [Fact]
        public async Task ShippedTutorial_IsListedFromWhereTheProgramReadsIt_AndItsCardOpensIt()
        {
            // This is the folder the program itself reads tutorials from, and it must resolve to
            // the copy deployed beside the test binaries.
            var folder = new L5PathsProvider("Tests").GetUserGuidedTutorialsFolderPath();
            var tutorial = Assert.Single(await new GuidedTutorialLoader().LoadAsync(folder));

            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Data", "GuidedTutorials", "get_started_luminar_neo"), tutorial.DirectoryPath);
            // Compared as one tuple; each Assert.Single also fails if the tutorial has more than
            // one topic or tool.
            Assert.Equal((LevelEnum.Beginner, TopicEnum.GetStarted, "Crop"), (tutorial.Level, Assert.Single(tutorial.Topics), Assert.Single(tutorial.Tools)));
            Assert.NotEmpty(Assert.Single(tutorial.Chapters).Steps);

            var launcher = new Mock<IGuidedTutorialLauncher>();
            // A fresh state file has no entry for this tutorial, so the card starts out not
            // completed.
            var card = new GuidedTutorialCardViewModel(tutorial, new GuidedTutorialStateService(StateSettings()), launcher.Object);
            Assert.False(card.IsCompleted);
            card.OpenCommand.Execute();
            // The card must hand its own model to the launcher, once per execute.
            launcher.Verify(x => x.Open(tutorial), Times.Once);
        }

        /// <summary>
        /// The program's URL set, with the tutorials' server pointed at this machine.
        /// </summary>
        private sealed class LocalOnlineUrls : Luminar3OnlineUrls, IOnlineUrls
        {
            /// <summary>
            /// Because the interface is listed again on this class, the interface's
            /// GuidedTutorialResourcesCdnUrl maps to this property instead of the base class's.
            /// </summary>
            public LocalOnlineUrls(string url) => GuidedTutorialResourcesCdnUrl = url;

            public string GuidedTutorialResourcesCdnUrl { get; }
        }

        private GuidedTutorialResourceDownloader Downloader(string url, bool connected = true)
        {
            var factory = new Mock<IHttpClientFactory>();
            // Each CreateClient call gets a new HttpClient, whatever client name is asked for.
            factory.Setup(x => x.CreateClient(It.IsAny<string>())).Returns(() => new HttpClient());
            var monitor = new Mock<IInternetConnectionMonitor>();
            // The monitor's answer is what the failure test flips to decide whether a failed
            // download is blamed on a lost connection.
            monitor.Setup(x => x.UpdateIsInternetConnectionAvailableAsync()).ReturnsAsync(connected);
            return new GuidedTutorialResourceDownloader(factory.Object, monitor.Object, new LocalOnlineUrls(url));
        }

        /// <summary>
        /// The photo is fetched from the CDN URL with PhotoAssetId appended, and FullSizePhoto is
        /// its path relative to DirectoryPath; the folder itself is not created here.
        /// </summary>
        private GuidedTutorialModel Tutorial() => new GuidedTutorialModel
        {
            DirectoryPath = Path.Combine(_root, "portrait-basics"),
            PhotoAssetId = "photo-17",
            Resources = new ResourcesModel { FullSizePhoto = "assets/photo.jpg" }
        };

        [Fact]
        public async Task Download_PutsThePhotoWhereTheTutorialReadsIt()
        {
            using var server = new LocalUpdateServer();
            // Serves four known bytes at the CDN path plus the asset id, so the written file can
            // be compared byte for byte.
            server.Serve("/tutorials/photo-17", new byte[] { 1, 2, 3, 4 });
            server.Open();
            // BaseUrl is joined directly with the subfolder, which matches the path served above.
            var downloader = Downloader(server.BaseUrl + "tutorials/");
            var model = Tutorial();

            Assert.False(downloader.AreResourcesDownloaded(model));
            // The Progress has no handler, because only the file that results is checked.
            await downloader.DownloadResourcesAsync(model, new Progress<double>(), CancellationToken.None);

            Assert.True(downloader.AreResourcesDownloaded(model));
            Assert.Equal(Path.Combine(model.DirectoryPath, "assets", "photo.jpg"), downloader.GetResourcePath(model));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(downloader.GetResourcePath(model)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task Download_Fails_LeavingNoFile_AndTellsWhetherTheConnectionWasLost(bool connected)
        {
            // Nothing is served, so the request under missing/ fails at the server even while the
            // connection works.
            using var server = new LocalUpdateServer();
            server.Open();
            var model = Tutorial();

            var error = await Assert.ThrowsAsync<GuidedTutorialDownloadException>(() =>
                Downloader(server.BaseUrl + "missing/", connected).DownloadResourcesAsync(model, new Progress<double>(), CancellationToken.None));

            // When the monitor reports a connection, the error is not a connection loss; when it
            // reports none, it is.
            Assert.Equal(!connected, error.IsNoInternetConnection);
            // The partial download is named with a .download suffix beside the target, and a
            // failure must not leave it behind.
            Assert.False(File.Exists(Path.Combine(model.DirectoryPath, "assets", "photo.jpg.download")));
        }
    }
}
