/*
 * Checks AppInitializerModel's engine start (InitMipl), cache cleaning and tear-down against a
 * throwaway settings folder. The constructor points XDG_CONFIG_HOME at a fresh temp folder before
 * building the paths provider. On platforms where .NET reads that variable for the
 * application-data folder, the settings folder then lands inside the temp folder. Dispose restores
 * the variable and deletes the folder. The AppData collection keeps xUnit from running these tests
 * in parallel with others in that collection, since the environment variable is shared by the
 * whole process.
 */
using System;
using System.IO;
using Common.Infrastructure.Enums;
using Luminar.DAM.AppBase.Models;
using Luminar.DAM.Infrastructure.Common;
using Xunit;

namespace Tests.Sydalin
{
    /// <summary>
    /// The engine start, cache cleaning and tear-down that the program's start runs, over an
    /// application folder under a temp folder.
    /// </summary>
    [Collection("AppData")]
    public class AppInitializerModelTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "appinit-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly DAMPathsProvider _paths;

        public AppInitializerModelTests()
        {
            Directory.CreateDirectory(_root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
            _paths = new PluginPathsProvider("TestApp");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void CleanCache_DeletesTheCacheOnlyWhileTheEngineIsStopped()
        {
            var model = new AppInitializerModel();
            // The engine's cache sits in mipl/CacheDir under the app settings folder, and the test
            // fills it with one file.
            var cache = Path.Combine(_paths.GetAppSettingsFolder(), "mipl", "CacheDir");
            Directory.CreateDirectory(cache);
            File.WriteAllText(Path.Combine(cache, "tile.bin"), "x");

            // With the engine not yet started, CleanCache removes the whole cache folder.
            model.CleanCache(_paths);
            Assert.False(Directory.Exists(cache));

            // Once the engine is started, CleanCache leaves the refilled cache untouched.
            model.InitMipl(_paths, ApplicationIDEnum.LuminarNeo, null);
            Directory.CreateDirectory(cache);
            File.WriteAllText(Path.Combine(cache, "tile.bin"), "x");
            model.CleanCache(_paths);
            Assert.True(File.Exists(Path.Combine(cache, "tile.bin")));

            // Stops the engine started by InitMipl in this test.
            model.MiplTearDown();
        }

        [Fact]
        public void InitMipl_Throws_WhenTheEngineDataFolderCannotBeMade()
        {
            Directory.CreateDirectory(_paths.GetAppSettingsFolder());
            // A file named mipl sits where the engine's data folder would go, so that folder
            // cannot be created.
            File.WriteAllText(Path.Combine(_paths.GetAppSettingsFolder(), "mipl"), "not a folder");

            // Assert.Throws matches exactly Exception, not a subtype, and the message must begin
            // with this text.
            var error = Assert.Throws<Exception>(() => new AppInitializerModel().InitMipl(_paths, ApplicationIDEnum.LuminarNeo, null));
            Assert.StartsWith("MIPL initialization failed.", error.Message);
        }
    }
}
