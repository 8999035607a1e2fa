/*
 * Each test builds the migrator against a temporary configuration root, which it redirects through
 * XDG_CONFIG_HOME. Two path providers are used: one for the previous layout, where old presets are
 * written as XML property lists, and one for the new layout, where templates are expected.
 * MigrateResources should turn a preset into a folder named by its uuid plus the template
 * extension, holding a JSON file under the default preset name. The tests change an environment
 * variable and the shared AppStorages settings, so the class sits in the "AppData" collection, and
 * xUnit does not run members of one collection in parallel. Dispose puts both values back.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using Common.Core.Containers;
using Common.Core.DataModels;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Migration;
using Common.Settings;
using Luminar.DAM.Core.Settings;
using Luminar4.Core.Presets;
using Luminar4.Core.Providers;
using Luminar5.Core.Migration;
using Moq;
using Newtonsoft.Json.Linq;
using PListNet;
using PListNet.Nodes;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The previous version's presets carried over on the first start, through the migrator the start
    /// calls, under a temp application data folder.
    /// </summary>
    [Collection("AppData")]
    public class L5MigratorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own fresh root.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "l5migrator-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This is null when the variable was unset, and passing null back in Dispose removes the
        /// variable again.
        /// </summary>
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly ProcessingSettings _oldProcessingSettings = AppStorages.AppSettings.ProcessingSettings;
        private readonly L4PathsProvider _oldPaths;
        private readonly L4PathsProvider _paths;
        private readonly Mock<IDAMSettings> _settings = new Mock<IDAMSettings>();
        private readonly IMigrator _migrator;

        public L5MigratorTests()
        {
            Directory.CreateDirectory(_root);
            // This is set before the path providers below are created, so the folders they give
            // lie under the temporary root that Dispose deletes.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _root);
            AppStorages.AppSettings.ProcessingSettings = new ProcessingSettings(System.Drawing.Color.Black, ".lmp", ".pack");
            _oldPaths = new L4PathsProvider("Luminar 4");
            _paths = new L4PathsProvider("New Product");
            // SetupProperty makes IsFirstLaunch a tracked, settable property that starts at true,
            // so a test can turn it off through the mocked object.
            _settings.SetupProperty(s => s.IsFirstLaunch, true);
            // ".tpl" and "preset.lmp" reappear in the expected template path, for example
            // Legacy/<uuid>.tpl/preset.lmp.
            var appSettings = Mock.Of<IAppSettings>(s => s.TemplateExtension == ".tpl" && s.DefaultPresetName == "preset.lmp");
            var appInfo = Mock.Of<IApplicationInfo>(a => a.AppName == "New Product" && a.AppVersionShort == "2.0");
            _migrator = new L5Migrator(_settings.Object, _paths, new FileSystem(), appSettings, Mock.Of<ICommonSettings>(), appInfo,
                new PlistInfoProvider(), new MiplMigrator());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            AppStorages.AppSettings.ProcessingSettings = _oldProcessingSettings;
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// The preset's file name and its "Name" key differ on purpose. The tests can then tell
        /// which of the two the migrated template's name comes from.
        /// </summary>
        private void WriteOldPreset(string name, string uuid)
        {
            var root = new DictionaryNode
            {
                { "Name", new StringNode("Old name") },
                { "uuid", new StringNode(uuid) },
                { "priority", new IntegerNode(3) },
                { "AdjustmentLayers", new ArrayNode() },
            };
            Directory.CreateDirectory(_oldPaths.GetUserPresetsPath());
            using var stream = File.Create(Path.Combine(_oldPaths.GetUserPresetsPath(), name + ".lmp"));
            // The preset is written in the XML property list format, under the old layout's user
            // presets folder.
            PList.Save(root, stream, PListFormat.Xml);
        }

        [Fact]
        public void OldUserPresetBecomesTemplateFolderNamedByItsUuid()
        {
            var uuid = Guid.NewGuid().ToString();
            WriteOldPreset("Warm", uuid);

            _migrator.MigrateResources();

            var preset = Path.Combine(_paths.GetLegacyTemplatesFolderPath(), uuid + ".tpl", "preset.lmp");
            Assert.True(File.Exists(preset));
            var json = JObject.Parse(File.ReadAllText(preset));
            // The name comes from the file name "Warm", not from the "Old name" key. The old
            // "Name" and "priority" keys are dropped.
            Assert.Equal("Warm", json.Value<string>("name"));
            Assert.Null(json["Name"]);
            Assert.Null(json["priority"]);
            Assert.Equal("New Product", json["CreationInfo"].Value<string>("AppName"));
            // CreationInfo takes AppName from the application info, but its Version is "1.0.0" and
            // not AppVersionShort "2.0".
            Assert.Equal("1.0.0", json["CreationInfo"].Value<string>("Version"));
            Assert.NotNull(json["AdjustmentLayers"]);
        }

        [Fact]
        public void OldPresetNamedByItsOwnUuidIsKept()
        {
            var uuid = Guid.NewGuid().ToString();
            // When the file name equals the uuid, that uuid becomes the template name.
            WriteOldPreset(uuid, uuid);

            _migrator.MigrateResources();

            var preset = Path.Combine(_paths.GetLegacyTemplatesFolderPath(), uuid + ".tpl", "preset.lmp");
            Assert.True(File.Exists(preset));
            Assert.Equal(uuid, JObject.Parse(File.ReadAllText(preset)).Value<string>("name"));
        }

        [Fact]
        public void LaterLaunchesCarryNothingOver()
        {
            WriteOldPreset("Warm", Guid.NewGuid().ToString());
            // The change goes through the object, which the tracked property allows.
            _settings.Object.IsFirstLaunch = false;

            _migrator.MigrateResources();

            // On a later launch the legacy templates folder is not even created.
            Assert.False(Directory.Exists(_paths.GetLegacyTemplatesFolderPath()));
        }

        [Fact]
        public void PresetWithoutValidUuidIsNotCarriedOver()
        {
            WriteOldPreset("Broken", "not-a-guid");

            _migrator.MigrateResources();

            // GetFileSystemEntries throws on a missing folder. So on a first launch the folder is
            // created even when the only preset is dropped for its bad uuid.
            Assert.Empty(Directory.GetFileSystemEntries(_paths.GetLegacyTemplatesFolderPath()));
        }
    }
}
