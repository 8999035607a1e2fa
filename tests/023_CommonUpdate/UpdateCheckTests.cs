using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Consts;
using Common.Infrastructure.Interfaces;
using Common.Update.Helpers;
using Common.Update.Interfaces;
using Common.Update.Models;
using Moq;
using Unity;
using Xunit;

namespace Tests.CommonUpdate
{
    /// <summary>
    /// IOContainer.Instance is static and each test replaces it, so the class sits in the
    /// IOContainer collection, whose tests xUnit does not run in parallel with each other.
    /// </summary>
    [Collection("IOContainer")]
    public class UpdateCheckTests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        private readonly LocalUpdateServer _server = new LocalUpdateServer();
        private readonly string _settingsFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// The program's URL set, with the update server pointed at this machine.
        /// </summary>
        private class LocalOnlineUrls : Luminar3OnlineUrls
        {
            /// <summary>
            /// The getter-only override is set here, so UpdateServer returns the local address
            /// while the other URLs keep the inherited values.
            /// </summary>
            public LocalOnlineUrls(string updateServer) => UpdateServer = updateServer;

            public override string UpdateServer { get; }
        }

        private readonly LocalOnlineUrls _onlineUrls;

        public UpdateCheckTests()
        {
            Directory.CreateDirectory(_settingsFolder);
            _onlineUrls = new LocalOnlineUrls(_server.BaseUrl + "version.xml");

            var applicationInfo = new Mock<IApplicationInfo>();
            applicationInfo.Setup(x => x.AppVersion).Returns(new Version(2, 0, 0, 0));
            var pathsProvider = new Mock<IPathsProvider>();
            pathsProvider.Setup(x => x.GetAppSettingsFolder()).Returns(_settingsFolder);

            var container = new UnityContainer();
            container.RegisterInstance<IOnlineUrls>(_onlineUrls);
            container.RegisterInstance(applicationInfo.Object);
            container.RegisterInstance(pathsProvider.Object);
            IOContainer.Instance = container;
        }

        /// <summary>
        /// Serves a version document whose description and installer URLs point back at the same
        /// local server, under whatsnew.txt and setup.exe.
        /// </summary>
        private void ServeVersion(string version)
        {
            _server.Serve("/version.xml",
                "<VersionInfo>" +
                $"<Version>{version}</Version>" +
                $"<DescriptionUrl>{_server.BaseUrl}whatsnew.txt</DescriptionUrl>" +
                $"<InstallerUrl>{_server.BaseUrl}setup.exe</InstallerUrl>" +
                "</VersionInfo>");
        }

        private bool Check(HttpRequestHelper requestHelper)
        {
            var finished = new TaskCompletionSource<bool>();
            var model = new CheckUpdateModel(requestHelper, new VersionHelper());
            model.CheckUpdateFinished += isUpdateAvailable => finished.TrySetResult(isUpdateAvailable);
            model.CheckForUpdatesAsync();
            // The server opens only after the check has started, and the newer-version tests still
            // expect true, so the check has to be answered despite that order.
            _server.Open();

            // Wait returns false after 20 seconds, turning a check that never reports into a
            // failed assertion instead of a hang.
            Assert.True(finished.Task.Wait(Timeout));
            return finished.Task.Result;
        }

        [Fact]
        public void Check_FindsANewerVersion_AndItsDescription()
        {
            ServeVersion("2.1.3.45");
            _server.Serve("/whatsnew.txt", "Faster export.");
            var requestHelper = new HttpRequestHelper();

            Assert.True(Check(requestHelper));

            var descriptionModel = new UpdateDescriptionModel(requestHelper);
            var description = new TaskCompletionSource<string>();
            descriptionModel.DescriptionLoaded = text => description.TrySetResult(text);
            descriptionModel.GetUpdateDecriptionAsync();

            Assert.Equal("2.1.3 (45)", descriptionModel.GetUpdateVersion());
            Assert.True(description.Task.Wait(Timeout));
            Assert.Equal("Faster export.", description.Task.Result);
        }

        [Fact]
        public void Check_FindsNoUpdate_WhenTheServerVersionIsNotNewer()
        {
            ServeVersion("2.0.0.0");

            Assert.False(Check(new HttpRequestHelper()));
        }

        [Fact]
        public void Check_FindsNoUpdate_WhenTheServerHasNoVersionDocument()
        {
            // Nothing is served, so version.xml is missing and the check must still finish,
            // reporting no update.
            Assert.False(Check(new HttpRequestHelper()));
        }

        [Fact]
        public void Check_WaitsForItsOwner_SoAnAnswerThatComesAtOnceIsHeard()
        {
            var asked = new ManualResetEventSlim();
            var requestHelper = new Mock<IRequestHelper>();
            requestHelper.Setup(x => x.GetActualVersion()).Callback(asked.Set).Returns(string.Empty);
            var model = new CheckUpdateModel(requestHelper.Object, new VersionHelper());

            // Constructing the model alone must not ask for the version, so a caller can subscribe
            // to CheckUpdateFinished before the check starts.
            Assert.False(asked.Wait(TimeSpan.FromMilliseconds(300)));

            var finished = new TaskCompletionSource<bool>();
            model.CheckUpdateFinished += isUpdateAvailable => finished.TrySetResult(isUpdateAvailable);
            model.CheckForUpdatesAsync();

            Assert.True(finished.Task.Wait(Timeout));
            // The mocked helper returns an empty version string, which the check reports as no
            // update.
            Assert.False(finished.Task.Result);
        }

        [Fact]
        public void Load_SavesTheInstallerInTheSettingsFolder()
        {
            // (byte)i wraps in the default unchecked context, so the 30000 bytes repeat 0 to 255
            // and a truncated or reordered file would not compare equal.
            var installer = Enumerable.Range(0, 30000).Select(i => (byte)i).ToArray();
            ServeVersion("3.0.0.0");
            _server.Serve("/setup.exe", installer);
            var requestHelper = new HttpRequestHelper();
            Assert.True(Check(requestHelper));

            var loadModel = new LoadUpdateModel(requestHelper);
            double size = 0;
            var loaded = new TaskCompletionSource<bool>();
            loadModel.LoadingStarted += s => size = s;
            loadModel.UpdateLoaded += isSuccess => loaded.TrySetResult(isSuccess);
            requestHelper.DownloadApplicationAsync();

            Assert.True(loaded.Task.Wait(Timeout));
            Assert.True(loaded.Task.Result);
            // LoadingStarted reports 0.03 for 30000 bytes, that is, the size in millions of bytes.
            Assert.Equal(0.03, size);
            Assert.True(loadModel.CanInstallUpdate());
            var path = Path.Combine(_settingsFolder, _onlineUrls.UpdateInstaller);
            Assert.Equal(installer, File.ReadAllBytes(path));
        }

        [Fact]
        public void Load_ReportsAFailure_WhenTheInstallerIsMissing_ThoughAnOldDownloadIsThere()
        {
            ServeVersion("3.0.0.0");
            var requestHelper = new HttpRequestHelper();
            Assert.True(Check(requestHelper));
            // A stale file already sits at the installer path, so the false result shows the
            // leftover is not taken as a successful download.
            File.WriteAllText(Path.Combine(_settingsFolder, _onlineUrls.UpdateInstaller), "old");

            var loadModel = new LoadUpdateModel(requestHelper);
            var loaded = new TaskCompletionSource<bool>();
            loadModel.UpdateLoaded += isSuccess => loaded.TrySetResult(isSuccess);
            requestHelper.DownloadApplicationAsync();

            Assert.True(loaded.Task.Wait(Timeout));
            Assert.False(loaded.Task.Result);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_settingsFolder, true);
        }
    }
}
